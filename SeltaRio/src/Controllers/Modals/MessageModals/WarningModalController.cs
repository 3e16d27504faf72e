/*
 * Runs a warning message modal through the IMessageModal contract. LoadSettings builds the view
 * model, renders the warning text with hyperlinks and can set a custom width. RunModal makes sure
 * settings exist, blocks on the dialog and returns the service's result.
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
    public class WarningModalController : BaseModalController<WarningModal, WarningModalService>, IMessageModal<WarningDisplaySettings, WarningModalResult>
    {
        public WarningModalController() : base()
        {
            _modal = new WarningModal();
            _service = new WarningModalService(this);
        }
        public void LoadSettings(WarningDisplaySettings settings)
        {
            var vm = _service.SetupViewModel(settings);
            _modal.DataContext = vm;
            // Sets the warning text via AddHyperlinkText so that links in it can be clicked.
            AddHyperlinkText(ref _modal.WarningTextBlock, vm.Warning);

            // Only a positive CustomModalWidth on non-null settings changes the width; a value
            // such as 480 becomes the window's Width, while 0 keeps the default.
            if (settings != null && settings.CustomModalWidth > 0)
            {
                _modal.Width = settings.CustomModalWidth;
            }
        }

        public WarningModalResult RunModal()
        {
            // Passes null to LoadSettings when the caller never did, so the service's default view
            // model is bound before showing.
            if (!_service.SettingsSet())
            {
                LoadSettings(null);
            }
            ShowDialogModal();
            return _service.GetResult();
        }
    }
}
