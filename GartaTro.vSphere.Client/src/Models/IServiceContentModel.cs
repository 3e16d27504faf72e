/*
 * Reads server about-information either from a server address alone or from an open session.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IServiceContentModel
    {
        Task<AboutInfo> GetAboutInfo(string serverAddress);
        AboutInfo GetAboutInfo(IClientSession session);
    }
}
