/*
 * Start-up prompt saying the collector expires soon. It shares its window type with the expired
 * and new-version prompts and differs only in the service that supplies the text and records the
 * choice.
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
    public class CollectorExpiringSoonController : BaseModalController<CollectorVersionInfoPromptModal, CollectorExpiringSoonService>
    {
        public CollectorExpiringSoonController() : base()
        {
            _service = new CollectorExpiringSoonService(this);

            var vm = _service.GetViewModel();
            var modal = new CollectorVersionInfoPromptModal()
            {
                DataContext = vm
            };
            _modal = modal;

            // The paragraph is filled in code with bold formatting, which a plain binding of
            // vm.Paragraph would not give.
            modal.Paragraph.AddTextWithBold(vm.Paragraph, FontWeights.Bold);
        }

        /// <summary>
        /// Returns the service's nullable answer; callers must handle null as well as true and
        /// false.
        /// </summary>
        public bool? IsPrimarySelected() => _service.IsPrimarySelected();
    }
}
