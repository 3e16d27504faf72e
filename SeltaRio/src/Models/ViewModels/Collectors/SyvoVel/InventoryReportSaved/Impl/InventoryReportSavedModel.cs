/*
 * Gives the saved-report step two actions that only forward to the dependencies passed to the
 * constructor. One opens the web portal through the meta-file wrapper, and the other asks the
 * server controller to clear temporary data.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using GartaTro.SyvoVel.Controllers;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InventoryReportSaved.Impl
{
    /// <summary>
    /// Resets the SyvoVel run once the inventory report is saved, and opens the web portal
    /// through injected wrappers.
    /// </summary>
    public class InventoryReportSavedModel : IInventoryReportSavedModel
    {
        #region Private members

        private readonly IServerController _serverController;
        private readonly IMetaFile _metaFile;

        #endregion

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
            // The token source cancels after 30 seconds (0 h, 0 min, 30 s), so a clearing call
            // that honours the token stops waiting then. The using block disposes the source once
            // the await finishes or throws.
            using (CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(new TimeSpan(0, 0, 30)))
            {
                await _serverController.ClearTemporaryData(cancellationTokenSource.Token);
            }
        }
    }
}
