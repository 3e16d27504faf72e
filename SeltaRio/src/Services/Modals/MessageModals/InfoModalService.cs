/*
 * Builds the info modal's view model from InfoDisplaySettings and records which button closed it.
 * SetupViewModel creates a new view model and a new InfoModalResult. The primary and quit buttons
 * each set a return type on that result and then close via the controller. GetResult and
 * SettingsSet read the state left by the most recent setup.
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
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Services.Modals.MessageModals
{
    [ExcludeFromCodeCoverage]
    public class InfoModalService : BaseModalService<InfoModalController, InfoModalViewModel>
    {
        #region Members

        /// <summary>
        /// Replaced on each setup; the button lambdas read the field at click time, so they always
        /// write to the newest result.
        /// </summary>
        InfoModalResult _returnValue;
        #endregion

        #region Constructor
        public InfoModalService(InfoModalController controller)
            : base(controller)
        {
        }
        #endregion

        public InfoModalViewModel SetupViewModel(InfoDisplaySettings settings)
        {

            // There is no null fallback here: settings is read directly, so callers must pass an
            // instance.
            _viewModel = new InfoModalViewModel();

            _viewModel.Title = settings.Title;
            _viewModel.Info = settings.Message;

            SetupPrimaryButton(settings);
            SetupQuitButton();
            _returnValue = new InfoModalResult();
            return _viewModel;
        }

        #region Private Methods
        private void SetupPrimaryButton(InfoDisplaySettings settings)
        {
            _viewModel.PrimaryButton = new ButtonObject();
            _viewModel.PrimaryButton.SetCommand(x =>
            {
                _returnValue.ReturnType = MessageDisplay.InfoModalReturnType.Default;
                _controller.CloseModal();
            });
            // The button label comes straight from the settings' default button text.
            _viewModel.PrimaryButton.Text = settings.DefaultButtonText;
        }

        private void SetupQuitButton()
        {
            _viewModel.QuitButton = new ButtonObject();
            // The quit button gets a command but no text here.
            _viewModel.QuitButton.SetCommand(x =>
            {
                _returnValue.ReturnType = MessageDisplay.InfoModalReturnType.Quit;
                _controller.CloseModal();
            });
        }

        public InfoModalResult GetResult()
        {
            // Null until SetupViewModel has run; after that, ReturnType keeps the result's initial
            // value until a button is clicked.
            return _returnValue;
        }

        public bool SettingsSet()
        {
            return _viewModel != null;
        }
        #endregion
    }
}
