/*
 * Shows a modal reporting a communication error during discovery and tells the caller whether the
 * user chose to retry. The constructor builds the service, and the modal is bound to the view
 * model the service makes from the title and body. GetRetryConnectionResponse blocks on the dialog
 * and then reads DoRetryConnection, so anything setting that flag must do so before the dialog
 * closes.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ErrorModals;
using SeltaRio.Services.Modals.ErrorServices;

namespace SeltaRio.Controllers.Modals.ErrorControllers
{
    [ExcludeFromCodeCoverage]
    public class CommunicationErrorDuringDiscoveryController :
            BaseModalController<CommunicationErrorDuringDiscoveryModal,
                CommunicationErrorDuringDiscoveryService>
    {
        public CommunicationErrorDuringDiscoveryController(string title, string body)
        {
            _service = new CommunicationErrorDuringDiscoveryService(this);
            _modal = new CommunicationErrorDuringDiscoveryModal
            {
                DataContext = _service.GetViewModel(title, body)
            };
        }

        public bool DoRetryConnection { get; set; }

        public bool GetRetryConnectionResponse()
        {
            OpenModal();
            // ShowDialog blocks until the window closes. The flag stays false if nothing set it or
            // if no modal existed.
            return DoRetryConnection;
        }

        public override void OpenModal()
        {
            if (_modal == null) return;

            // The window joins the app's window stack before the blocking call, and CloseModal
            // removes it before closing.
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }

        public override void CloseModal()
        {
            if (_modal == null) return;

            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
    }
}
