/*
 * Runs a success message modal through the IMessageModal contract. LoadSettings builds the view
 * model through the service and renders the message with hyperlinks; RunModal makes sure settings
 * exist, shows the blocking dialog and returns the service's result.
 */
using SeltaRio.Controllers.Interfaces;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.MessageModals;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Services.Modals.MessageModals;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.MessageModals
{
    [ExcludeFromCodeCoverage]
    public class SuccessModalController : BaseModalController<SuccessModal, SuccessModalService>, IMessageModal<SuccessDisplaySettings, SuccessModalResult>
    {
        public SuccessModalController() : base()
        {
            _modal = new SuccessModal();
            _service = new SuccessModalService(this);
        }

        public void LoadSettings(SuccessDisplaySettings settings)
        {
            var vm = _service.SetupViewModel(settings);
            _modal.DataContext = vm;
            // The message is set through AddHyperlinkText, which lets links in it be clicked. No
            // custom width is applied for this modal.
            AddHyperlinkText(ref _modal.SuccessTextBlock, vm.Message);
        }

        public SuccessModalResult RunModal()
        {
            // A skipped LoadSettings is made up for with null, so the service's defaults are
            // shown.
            if (!_service.SettingsSet())
            {
                LoadSettings(null);
            }
            ShowDialogModal();
            return _service.GetResult();
        }
    }
}
