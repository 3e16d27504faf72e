/*
 * Backs the report-saved screen. Opening the web portal is delegated to the meta-file helper, and
 * resetting clears the server controller's temporary data within a 30-second limit.
 */
using SeltaRio.SyvoVel.Shared;
using GartaTro.SyvoVel.Controllers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.SyvoVel.InventoryReportSaved.Impl
{
    public class InventoryReportSavedModel : IInventoryReportSavedModel
    {
        private readonly IServerController _serverController;
        private readonly IMetaFile _metaFile;
        public InventoryReportSavedModel(IServerController serverController, IMetaFile metaFile)
        {
            _serverController = serverController;
            _metaFile = metaFile;
        }

        public void LaunchWebPortal()
        {
            _metaFile.LaunchWebPortal();
        }

        public async Task ResetSyvoVel()
        {
            // The token source cancels itself 30 seconds after it is created. The using block
            // disposes it once the await ends, whether the clear succeeds or throws.
            using (var cancelToken = new CancellationTokenSource(new TimeSpan(0, 0, 30)))
            {
                await _serverController.ClearTemporaryData(cancelToken.Token);
            }
        }
    }
}
