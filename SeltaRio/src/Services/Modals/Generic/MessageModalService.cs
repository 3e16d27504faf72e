/*
 * Drives a message modal in three steps. SetupViewModel builds the view model from a
 * MessageDisplaySettings and starts a new result. The quit button records Quit in that result and
 * closes the modal. GetResult then returns the result, which stays null until SetupViewModel has
 * run. SettingsSet reports whether a view model is in place.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Generic;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums.MessageDisplay;

namespace SeltaRio.Services.Modals.Generic
{
    [ExcludeFromCodeCoverage]
    public class MessageModalService : BaseModalService<MessageModalController, MessageModalViewModel>
    {
        private MessageModalResult _returnValue;

        public MessageModalService(MessageModalController controller)
        {
            _controller = controller;
        }

        public MessageModalViewModel GetViewModel()
        {
            return _viewModel;
        }

        public MessageModalViewModel SetupViewModel(MessageDisplaySettings settings)
        {
            _viewModel = new MessageModalViewModel();
            _viewModel.Title = settings.Title;
            _viewModel.Message = settings.Message;

            SetupQuitButton();
            // The quit command reads _returnValue only when clicked, so creating the result after
            // wiring the button still works. Each SetupViewModel call discards the previous
            // result.
            _returnValue = new MessageModalResult();
            return _viewModel;
        }

        public MessageModalResult GetResult()
        {
            return _returnValue;
        }

        public bool SettingsSet()
        {
            return _viewModel != null;
        }

        #region Helpers

        private void SetupQuitButton()
        {
            _viewModel.QuitButton = new ButtonObject();
            _viewModel.QuitButton.SetCommand(x => {
                // This is the only place that sets ReturnType. If the modal closes by any other
                // route, it keeps the enum's default value.
                _returnValue.ReturnType = MessageModalReturnType.Quit;
                _controller.CloseModal();
            });
        }
        #endregion Helpers
    }
}
