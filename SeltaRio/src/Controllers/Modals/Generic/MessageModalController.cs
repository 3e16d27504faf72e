/*
 * Runs a generic message modal: settings become a view model through the service, the dialog
 * blocks, and the service returns the result.
 */
using SeltaRio.Controllers.Interfaces;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Generic;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Services.Modals.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.Generic
{
    [ExcludeFromCodeCoverage]
    public class MessageModalController : BaseModalController<MessageModal, MessageModalService>, IMessageModal<MessageDisplaySettings, MessageModalResult>
    {
        public MessageModalController() : base()
        {
            _service = new MessageModalService(this);
            _modal = new MessageModal();
        }

        public void LoadSettings(MessageDisplaySettings settings)
        {
            // The service keeps the settings, which lets RunModal ask it whether they were ever
            // loaded.
            _modal.DataContext = _service.SetupViewModel(settings);
        }

        public MessageModalResult RunModal()
        {
            // If LoadSettings was never called, null is loaded first, so the dialog always has a
            // view model from the service before it opens.
            if (!_service.SettingsSet())
            {
                LoadSettings(null);
            }
            ShowDialogModal();

            return _service.GetResult();
        }
    }
}
