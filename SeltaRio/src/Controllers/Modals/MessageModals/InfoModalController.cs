/*
 * Runs an info message modal through the IMessageModal contract. Settings become a view model
 * through the service, the info text is rendered with hyperlinks, and RunModal blocks on the
 * dialog before returning the service's result.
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
    public class InfoModalController : BaseModalController<InfoModal, InfoModalService>, IMessageModal<InfoDisplaySettings, InfoModalResult>
    {
        public InfoModalController() : base()
        {
            _modal = new InfoModal();
            _service = new InfoModalService(this);
        }

        public void LoadSettings(InfoDisplaySettings settings)
        {
            var vm = _service.SetupViewModel(settings);
            _modal.DataContext = vm;
            // Sets the text block's content from vm.Info by way of AddHyperlinkText, so any links
            // in the text can be clicked. Unlike the error and warning modals, no custom width is
            // applied.
            AddHyperlinkText(ref _modal.InfoTextBlock, vm.Info);
        }

        public InfoModalResult RunModal()
        {
            // Loads defaults by passing null when the caller skipped LoadSettings, so the dialog
            // never opens without a view model.
            if (!_service.SettingsSet())
            {
                LoadSettings(null);
            }
            ShowDialogModal();
            return _service.GetResult();
        }
    }
}
