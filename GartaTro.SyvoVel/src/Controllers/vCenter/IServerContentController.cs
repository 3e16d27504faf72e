using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects.VCenter;

namespace GartaTro.SyvoVel.Controllers.vCenter
{
    /// <summary>
    /// Reads what a vSphere server says about itself, without a login.
    /// </summary>
    public interface IServerContentController
    {
        Task<AboutInfo> GetAboutInfo(string serverAddress, CancellationToken cancellationToken);
    }
}
