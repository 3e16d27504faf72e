/*
 * Start-up prompt announcing a new collector version. It uses the same window type and flow as the
 * expired and expiring-soon prompts, with its own service supplying the text and recording the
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
    public class CollectorNewVersionController : BaseModalController<CollectorVersionInfoPromptModal, CollectorNewVersionService>
    {
        public CollectorNewVersionController() : base()
        {
            _service = new CollectorNewVersionService(this);

            var vm = _service.GetViewModel();
            var modal = new CollectorVersionInfoPromptModal()
            {
                DataContext = vm
            };
            _modal = modal;
            // AddTextWithBold writes the view model's paragraph into the window's Paragraph
            // element with bold applied.
            modal.Paragraph.AddTextWithBold(vm.Paragraph, FontWeights.Bold);
            
        }

        /// <summary>
        /// The answer is the service's nullable flag, so callers must handle null separately from
        /// true and false.
        /// </summary>
        public bool? IsPrimarySelected() => _service.IsPrimarySelected();
    }
}
