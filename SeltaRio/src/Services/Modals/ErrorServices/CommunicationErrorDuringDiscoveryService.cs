/*
 * Builds a Retry/Cancel dialog view model from a caller-supplied title and body. Both commands go
 * through Respond, which writes the choice onto the injected controller and then closes it. The
 * controller is the shared state here: whoever opened the dialog reads DoRetryConnection on it
 * after the dialog closes.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.ErrorControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.Base;
using System;
using System.Windows;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.ErrorServices
{
    /// <summary>
    /// Asks whether to retry a connection that failed during discovery; the answer is stored on the
    /// controller.
    /// </summary>
    public class CommunicationErrorDuringDiscoveryService : BaseModalService
    {
        #region Variable(s)
        private CommunicationErrorDuringDiscoveryController _controller;
        #endregion

        #region Constructor(s)
        public CommunicationErrorDuringDiscoveryService(CommunicationErrorDuringDiscoveryController controller)
        {
            _controller = controller;
        }
        #endregion

        public CommunicationErrorDuringDiscoveryViewModel GetViewModel(string title, string body)
        {
            // Retry maps to true and Cancel to false; the command parameter x is never read.
            var retryAction = new Action<object>((x) =>
            {
                Respond(true);
            });

            var cancelAction = new Action<object>((x) =>
            {
                Respond(false);
            });

            // The instructions fill the confirmation template with the same Retry and Cancel
            // strings used as button labels, so the text names the buttons as they appear. By
            // string.Format order, Retry goes into placeholder {0} and Cancel into {1}.
            CommunicationErrorDuringDiscoveryViewModel viewModel = new CommunicationErrorDuringDiscoveryViewModel()
            {
                Title = title,
                Body = body,
                Instructions = string.Format(Strings.GetString(StringIndex._146_confirmation_with_ok_cancel), Strings.GetString(StringIndex._335_Retry), Strings.GetString(StringIndex._323_Cancel)),

                RetryButtonText = Strings.GetString(StringIndex._335_Retry),
                Retry = new RelayCommand(retryAction),

                CancelButtonText = Strings.GetString(StringIndex._323_Cancel),
                Cancel = new RelayCommand(cancelAction)
            };

            return viewModel;
        }

        /// <summary>
        /// DoRetryConnection is set before CloseModal so the controller already has the answer when
        /// the dialog closes.
        /// </summary>
        private void Respond(bool retry)
        {
            _controller.DoRetryConnection = retry;
            _controller.CloseModal();
        }
    }
}
