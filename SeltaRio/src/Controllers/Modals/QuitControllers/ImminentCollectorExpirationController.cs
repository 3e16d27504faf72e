/*
 * Quit-flow warning that the collector is about to expire. It renders the message with hyperlinks
 * and reports the Continue flag once the dialog closes.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.QuitServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.QuitControllers
{
    [ExcludeFromCodeCoverage]
    public class ImminentCollectorExpirationController : BaseModalController<ImminentCollectorExpirationModal, ImminentCollectorExpirationService>
    {
        public bool Continue { get; set; }

        public ImminentCollectorExpirationController() : base()
        {
            _service = new ImminentCollectorExpirationService(this);
            _modal = new ImminentCollectorExpirationModal();

            var vm = _service.GetViewModel();
            _modal.DataContext = vm;

            // The message is rendered with the modal's own AddHyperlinkText instead of the
            // controller's, writing into its message field.
            _modal.AddHyperlinkText(ref _modal.message, vm.Message);
        }

        /// <summary>
        /// ShowDialogModal blocks, so the caller gets Continue as it stood when the window closed;
        /// it stays false unless set.
        /// </summary>
        public bool ShowExpirationWarningModal()
        {
            ShowDialogModal();
            return Continue;
        }
    }
}
