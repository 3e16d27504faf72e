/*
 * Start-up prompt about an expired collector. Within this namespace it is the controller of that
 * name; the one in QuitControllers is a separate type. The paragraph text is added to the window
 * with bold formatting, and the user's choice is read back from the service.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Initialization;
using SeltaRio.Services.Modals.Initialization;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Controllers.Modals.Initialization
{
    [ExcludeFromCodeCoverage]
    public class CollectorExpiredController : BaseModalController<CollectorVersionInfoPromptModal, CollectorExpiredService>
    {
        public CollectorExpiredController() : base()
        {
            _service = new CollectorExpiredService(this);

            var vm = _service.GetViewModel();
            var modal = new CollectorVersionInfoPromptModal()
            {
                DataContext = vm
            };
            _modal = modal;
            // The paragraph is added after _modal is assigned. The text goes through
            // AddTextWithBold instead of a binding, so its bold formatting is applied.
            modal.Paragraph.AddTextWithBold(vm.Paragraph, FontWeights.Bold);
        }


        /// <summary>
        /// Nullable, so callers have to handle null as a third outcome besides true and false.
        /// </summary>
        public bool? IsPrimarySelected() => _service.IsPrimarySelected();
    }
}
