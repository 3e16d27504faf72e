/*
 * Builds the error modal's view model from an ErrorDisplaySettings and collects the user's answer
 * into an ErrorModalResult. SetupViewModel creates a fresh view model and result, and wires the
 * default, quit and help buttons to record a return type and close through the controller. It also
 * writes the settings to the trace as JSON. GetResult must come after setup, since it copies the
 * ignore-future-errors checkbox into the result at the moment it is called. SettingsSet tells
 * callers whether any setup has run.
 */
using SeltaRio.Controllers.Modals.MessageModals;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Modals.MessageModals;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using MessageDisplay = SeltaRio.Utility.Enums.MessageDisplay;
using DotNetPLog;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

namespace SeltaRio.Services.Modals.MessageModals
{
    [ExcludeFromCodeCoverage]
    public class ErrorModalService : BaseModalService<ErrorModalController, ErrorModalViewModel>
    {
        /// <summary>
        /// Replaced on every SetupViewModel; the button lambdas read this field when clicked, so
        /// they fill in the newest result.
        /// </summary>
        private ErrorModalResult _returnValue;

        public ErrorModalService(ErrorModalController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// Fallback used when no settings are given: it hides the ignore checkbox and uses the
        /// shared Okay string as the button text.
        /// </summary>
        public ErrorModalViewModel SetupViewModel()
        {
            var settings = new ErrorDisplaySettings("Process Error", "There was an error while processing the error.", Strings.GetString(Strings.StringIndex.Okay))
            {
                ShowIgnoreFutureErrors = false
            };

            SetupViewModel(settings);

            return _viewModel;
        }
        public ErrorModalViewModel SetupViewModel(ErrorDisplaySettings settings)
        {
            // A null argument goes to the parameterless overload, which passes non-null settings
            // back here, so the recursion stops after one round.
            if (settings == null)
            {
                return SetupViewModel();
            }

            _viewModel = new ErrorModalViewModel();

            _viewModel.Title = settings.Title;
            _viewModel.Error = settings.Message;
            _viewModel.ShowIgnoreFutureErrors.Value = settings.ShowIgnoreFutureErrors;
            // Tech details show only when there is non-whitespace text: null or "   " gives false,
            // while "Timeout at step 3" gives true.
            _viewModel.ShowTechDetails.Value = !string.IsNullOrWhiteSpace(settings.TechDetails);

            SetupPrimaryButton(settings);
            SetupQuitButton();
            SetupHelpButton(settings);
            SetupExpandButton();
            SetupTechDetailsTextbox(settings);
            SetupIgnoreErrorCheckbox();
            SetupMyList(settings);
            // Created after the buttons are wired; this works because their lambdas look up the
            // field only when clicked.
            _returnValue = new ErrorModalResult();

            // The whole settings object is serialized with Newtonsoft.Json and written to the
            // trace at error level.
            AppRunner.Trace.Error(
                "Error Displayed Information:" + JsonConvert.SerializeObject(settings));

            return _viewModel;
        }

        private void SetupPrimaryButton(ErrorDisplaySettings settings)
        {
            _viewModel.PrimaryButton = new ButtonObject();
            _viewModel.PrimaryButton.SetCommand(x =>
            {
                _returnValue.ReturnType = MessageDisplay.ErrorModalReturnType.Default;
                _controller.CloseModal();
            });
            _viewModel.PrimaryButton.Text = settings.DefaultButtonText;
        }

        private void SetupQuitButton()
        {
            _viewModel.QuitButton = new ButtonObject();
            _viewModel.QuitButton.Name = "Quit";
            _viewModel.QuitButton.SetCommand(x =>
            {
                _returnValue.ReturnType = MessageDisplay.ErrorModalReturnType.Quit;
                _controller.CloseModal();
            });

        }

        private void SetupHelpButton(ErrorDisplaySettings settings)
        {
            _viewModel.HelpButton = new ButtonObject();
            _viewModel.HelpButton.SetCommand(x =>
            {
                // Unlike the other buttons, the return type is set only after closing and
                // switching to the Help tab.
                _controller.CloseModal();
                AppRunner.ChangeTab(MainMenuButtonTab.Help);
                _returnValue.ReturnType = MessageDisplay.ErrorModalReturnType.Help;
            });
            _viewModel.HelpButton.Text = "Help";
            _viewModel.HelpButton.IsDisabled.Value = false;
            _viewModel.HelpButton.Visibility.Value = settings.ShowHelpButton ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetupExpandButton()
        {
            _viewModel.TechDetailsDropDownTitle.Value = "View Technical Details";
            _viewModel.ExpandTechDetailsButton = new ButtonObject();
            _viewModel.ExpandTechDetailsButton.Name = "Expand Tech Details";
            _viewModel.ExpandTechDetailsButton.SetCommand(x =>
            {
                // Each click flips the expanded state and relabels the header; for example, going
                // from collapsed to expanded shows "Hide Technical Details".
                _viewModel.TechDetailsIsExpanded.Value = !_viewModel.TechDetailsIsExpanded.Value;
                _viewModel.TechDetailsDropDownTitle.Value = _viewModel.TechDetailsIsExpanded.Value ? "Hide Technical Details" : "View Technical Details";
            });
        }

        private void SetupTechDetailsTextbox(ErrorDisplaySettings settings)
        {
            _viewModel.TechDetails = new TextBoxObject();
            _viewModel.TechDetails.Content = settings.TechDetails;
            _viewModel.TechDetails.Title = "Error Details";
        }

        private void SetupIgnoreErrorCheckbox()
        {
            _viewModel.IgnoreFutureErrors = new CheckBoxObject();
            _viewModel.IgnoreFutureErrors.Text.Value = "Don't show any future errors (optional)";
        }

        public void SetupMyList(ErrorDisplaySettings settings)
        {
            // With a null or empty list the view model keeps its own ShowList and MyList values.
            // With, say, two strings, both are copied into a new ObservableCollection and ShowList
            // follows the settings.
            if (settings.MyList != null && settings.MyList.Count() > 0)
            {
                _viewModel.ShowList.Value = settings.ShowList;
                _viewModel.MyList = new ObservableCollection<string>(settings.MyList);
            }
        }

        public ErrorModalResult GetResult()
        {
            // Copies the checkbox state as it is at call time into the result; both _viewModel and
            // _returnValue must already exist from a SetupViewModel call.
            _returnValue.IgnoreError = _viewModel.IgnoreFutureErrors.IsSelected.Value;
            return _returnValue;
        }

        public bool SettingsSet()
        {
            // True once any SetupViewModel overload has created the view model.
            return _viewModel != null;
        }
    }
}
