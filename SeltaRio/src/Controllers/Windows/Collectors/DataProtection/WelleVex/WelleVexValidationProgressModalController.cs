/*
 * The constructor ties together the service, its view model and a ProgressModal. Opening is paired
 * with a caller-supplied CancellationTokenSource, which CancelModal signals before closing.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Workloads;
using SeltaRio.Models.ViewModels.Modals.Workloads;
using SeltaRio.Services.Windows.Collectors.DataProtection.WelleVex;
using System.Threading;

namespace SeltaRio.Controllers.Windows.Collectors.DataProtection.WelleVex
{
    /// <summary>
    /// Progress modal shown while WelleVex input is validated, with the ability to cancel that
    /// work.
    /// </summary>
    public class WelleVexValidationProgressModalController : BaseModalController<ProgressModal, WelleVexValidationProgressModalService>
    {
        /// <summary>
        /// The source belongs to the caller and is only stored here:
        /// OpenModal(CancellationTokenSource) sets it, and this class never disposes it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public ProgressViewModel ViewModel { get; }

        public WelleVexValidationProgressModalController()
        {
            _service = new WelleVexValidationProgressModalService(this);
            ViewModel = _service.GetViewModel();

            _modal = new ProgressModal
            {
                DataContext = ViewModel
            };
        }

        internal void OpenModal(CancellationTokenSource cancellationTokenSource)
        {
            _cancellationTokenSource = cancellationTokenSource;
            OpenModal();
        }

        /// <summary>
        /// Precondition: the modal was opened through OpenModal(CancellationTokenSource). After the
        /// parameterless OpenModal the source is still null, and the Cancel call would throw.
        /// </summary>
        internal void CancelModal()
        {
            _cancellationTokenSource.Cancel();
            CloseModal();
        }
    }
}
