/*
 * Builds the view model for a collection-errors dialog with Ignore and Quit buttons. Each command
 * calls the injected controller's CloseModal with a MessageBoxPromptResultQuitContinue value, so
 * the answer travels through the controller rather than the view model.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.QuitViewModels;
using SeltaRio.Services.Modals.Base;
using System;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.QuitServices
{
    /// <summary>
    /// Asks whether to ignore collection errors or quit; each button closes with a matching result
    /// value.
    /// </summary>
    public class VerifyIgnoreOrQuitService : BaseModalService
    {
        private VerifyIgnoreOrQuitController _controller;

        public VerifyIgnoreOrQuitService(VerifyIgnoreOrQuitController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// A new view model is created on each call. All four texts come from the string table, so
        /// nothing depends on caller input.
        /// </summary>
        public VerifyIgnoreOrQuitViewModel GetViewModel()
        {
            VerifyIgnoreOrQuitViewModel viewModel = new VerifyIgnoreOrQuitViewModel()
            {
                Title = Strings.GetString(StringIndex._741_Collection_Errors),
                Body = Strings.GetString(StringIndex._739_msg_verify_ignore_or_quit),
                IgnoreButtonText = Strings.GetString(StringIndex._740_Ignore),
                QuitButtonText = Strings.GetString(StringIndex._332_Quit)
            };

            var ignoreAction = new Action<object>((x) =>
            {
                Ignore();
            });
            viewModel.Ignore = new RelayCommand(ignoreAction);

            // Quit goes straight to the controller, while Ignore goes through the Ignore method.
            // Both end in the same CloseModal call, differing only in the value passed.
            var quitAction = new Action<object>((x) =>
            {
                _controller.CloseModal(MessageBoxPromptResultQuitContinue.Quit);
            });
            viewModel.Quit = new RelayCommand(quitAction);

            return viewModel;
        }

        /// <summary>
        /// Ignoring maps to Continue, so callers check for Continue, not a separate ignore value.
        /// </summary>
        private void Ignore()
        {
            _controller.CloseModal(MessageBoxPromptResultQuitContinue.Continue);
        }
    }
}
