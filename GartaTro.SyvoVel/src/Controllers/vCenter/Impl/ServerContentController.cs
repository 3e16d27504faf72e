using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects.VCenter;
using GartaTro.SyvoVel.Models;

namespace GartaTro.SyvoVel.Controllers.vCenter.Impl
{
    public class ServerContentController : IServerContentController
    {
        private readonly IVCenterModel _vCenterModel;

        public ServerContentController(IVCenterModel vCenterModel)
        {
            _vCenterModel = vCenterModel;
        }

        public async Task<AboutInfo> GetAboutInfo(string serverAddress, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server Address must be provided.");
            }

            return await _vCenterModel.GetAboutInfo(serverAddress, cancellationToken);
        }
    }
}
