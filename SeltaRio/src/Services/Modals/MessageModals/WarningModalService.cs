/*
 * Builds the warning modal's view model from WarningDisplaySettings and stores the user's choice
 * in a WarningModalResult. Each SetupViewModel call creates a new view model and a new result. The
 * primary and quit buttons write Default or Quit into the result and close through the controller.
 * Callers read the outcome with GetResult and can check SettingsSet to see whether setup happened.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.MessageModals;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Modals.MessageModals;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using MessageDisplay = SeltaRio.Utility.Enums.MessageDisplay;

namespace SeltaRio.Services.Modals.MessageModals
{
    public class WarningModalService : BaseModalService<WarningModalController, WarningModalViewModel>
    {
        /// <summary>
        /// Shared with the button lambdas, which read it at click time, so a later setup redirects
        /// them to the new result.
        /// </summary>
        WarningModalResult _returnValue;

        public WarningModalService(WarningModalController controller) : base(controller)
        {

        }
 
        public WarningModalViewModel SetupViewModel()
        {
            // Fallback settings: a fixed title and message, with the shared Okay string as the
            // button text.
            var settings = new WarningDisplaySettings("Process Error", "There was an error while processing the error.", Strings.GetString(Strings.StringIndex.Okay));
            SetupViewModel(settings);

            return _viewModel;
        }
        public WarningModalViewModel SetupViewModel(WarningDisplaySettings settings)
        {
            // A null argument resolves through the parameterless overload, which returns here with
            // real settings, so the recursion stops after one step.
            if (settings == null)
            {
                return SetupViewModel();
            }

            _viewModel = new WarningModalViewModel();

            _viewModel.Title = settings.Title;
            // The settings message goes into the Warning property rather than a generic message
            // field.
            _viewModel.Warning = settings.Message;

            SetupPrimaryButton(settings);
            SetupQuitButton();
            _returnValue = new WarningModalResult();

            return _viewModel;
        }

        private void SetupPrimaryButton(WarningDisplaySettings settings)
        {
            _viewModel.PrimaryButton = new ButtonObject();
            _viewModel.PrimaryButton.SetCommand(x =>
            {
                // Setting the return type first means the choice is recorded before the close.
                _returnValue.ReturnType = MessageDisplay.WarningModalReturnType.Default;
                _controller.CloseModal();
            });
            _viewModel.PrimaryButton.Text = settings.DefaultButtonText;
        }

        private void SetupQuitButton()
        {
            _viewModel.QuitButton = new ButtonObject();
            _viewModel.QuitButton.SetCommand(x =>
            {
                _returnValue.ReturnType = MessageDisplay.WarningModalReturnType.Quit;
                _controller.CloseModal();
            });
        }

        public WarningModalResult GetResult()
        {
            // Null until the first setup.
            return _returnValue;
        }

        public bool SettingsSet()
        {
            return _viewModel != null;
        }


    }
}
