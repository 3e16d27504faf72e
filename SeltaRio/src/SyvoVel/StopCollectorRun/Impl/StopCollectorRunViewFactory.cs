/*
 * Builds the stop-run confirmation modal for an exit code: a new StopCollectorRunViewModel picks
 * the texts, and StopCollectorModal shows them.
 */
using DotNetPLog;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Utility.Enums;

namespace SeltaRio.SyvoVel.StopCollectorRun.Impl
{
    public class StopCollectorRunViewFactory : IStopCollectorRunViewFactory
    {
        public IStopCollectorRunView Get(ExitCodes exitCode)
        {
            IStopCollectorRunViewModel viewModel = new StopCollectorRunViewModel(exitCode);
            return new StopCollectorModal(viewModel);
        }
    }
}
