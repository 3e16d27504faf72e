/*
 * Reads server about-information either synchronously from an open session, or from a server
 * address alone.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IServiceContentController
    {
        AboutInfo GetAboutInfo(IClientSession session);
        Task<AboutInfo> GetAboutInfo(string serverAddress);
    }
}
