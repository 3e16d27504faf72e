/*
 * Runs an error message modal through the IMessageModal contract. LoadSettings turns settings into
 * a view model, renders the error text with hyperlinks and can widen the window. RunModal makes
 * sure settings exist, blocks on the dialog and returns the service's result.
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
    public class ErrorModalController : BaseModalController<ErrorModal, ErrorModalService>, IMessageModal<ErrorDisplaySettings, ErrorModalResult>
    {
        public ErrorModalController() : base()
        {
            // The window is created before the service, so LoadSettings can rely on both being
            // present once construction ends.
            _modal = new ErrorModal();
            _service = new ErrorModalService(this);
        }

        public void LoadSettings(ErrorDisplaySettings settings)
        {
            var vm = _service.SetupViewModel(settings);
            _modal.DataContext = vm;
            // The error text is rendered through AddHyperlinkText, so links in it become
            // clickable.
            AddHyperlinkText(ref _modal.ErrorTextBlock, vm.Error);

            // Zero, a negative value or null settings keep the window's default width; for
            // example, a CustomModalWidth of 600 sets Width to 600.
            if (settings != null && settings.CustomModalWidth > 0)
            {
                _modal.Width = settings.CustomModalWidth;
            }
        }

        public ErrorModalResult RunModal()
        {
            // When no settings were loaded, null is passed so the service's defaults fill the
            // window before it opens.
            if (!_service.SettingsSet())
            {
                LoadSettings(null);
            }
            ShowDialogModal();

            return _service.GetResult();
        }
    }
}
