/*
 * Shows an error raised during discovery and asks whether to retry the connection. The service
 * receives this controller. DoRetryConnection is read only after the blocking dialog returns.
 * Opening and closing also push the window onto AppRunner's window stack and pop it off again.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ErrorModals;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.ErrorServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ErrorControllers
{
    [ExcludeFromCodeCoverage]
    public class CommunicationErrorDuringDiscoveryController : BaseModalController<CommunicationErrorDuringDiscoveryModal, CommunicationErrorDuringDiscoveryService>
    {
        public CommunicationErrorDuringDiscoveryController(string title, string body) : base()
        {
            _service = new CommunicationErrorDuringDiscoveryService(this);
            _modal = new CommunicationErrorDuringDiscoveryModal()
            {
                DataContext = _service.GetViewModel(title, body)
            };
        }

        /// <summary>
        /// Public and settable, so any code holding this controller can record the user's choice
        /// while the dialog is open.
        /// </summary>
        public bool DoRetryConnection { get; set; }

        /// <summary>
        /// OpenModal blocks until the window closes, so the returned flag is whatever was set
        /// during the dialog, or false if nothing set it.
        /// </summary>
        public bool GetRetryConnectionResponse()
        {
            OpenModal();
            return DoRetryConnection;
        }

        public override void OpenModal()
        {
            if (_modal == null)
            {
                return;
            }
            // The window is added to the stack before ShowDialog, because ShowDialog blocks until
            // the window closes.
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }

        public override void CloseModal()
        {
            if (_modal == null)
            {
                return;
            }
            // The window is removed from the stack before Close, so the stack and the open windows
            // stay in step.
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
    }
}
