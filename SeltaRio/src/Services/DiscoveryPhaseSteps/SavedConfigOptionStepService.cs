/*
 * Offers to reuse a saved collector configuration, with two behaviours chosen once in the
 * constructor by a feature toggle. With the toggle off, declining moves on, cancelling resets the
 * collector process, and confirming takes the output option from the saved configuration. With the
 * toggle on, declining or cancelling first reset the collector settings and then move forward or
 * back. Confirming always switches to pre-configured mode, advances the controller and then runs
 * from the saved configuration.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Properties;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using SeltaRio.Utility.Settings;
using System;
using System.Windows.Forms;

namespace SeltaRio.Services.DiscoveryPhaseSteps
{
    public class SavedConfigOptionStepService : BaseModalService
    {
        private SavedConfigOptionStepController _controller;
        /// <summary>
        /// Read once at construction, so changing the toggle later does not affect a service that
        /// already exists.
        /// </summary>
        private bool _isFeatureOptionsStepReplacementEnabled;

        public SavedConfigOptionStepService(SavedConfigOptionStepController controller)
        {
            _controller = controller;
            _isFeatureOptionsStepReplacementEnabled = AppRunner.IsFeatureToggleEnabled("09-19_LO7614_SAVEDOPTIONS_COLLECTOR");
        }

        public SavedConfigurationStepViewModel GetViewModel()
        {
            var viewModel = new SavedConfigurationStepViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.PREVIOUS_CONFIG),
                Instructions = Strings.GetString(Strings.StringIndex.PREVIOUS_CONFIG_CONTINUE),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL),
                NoButtonText = _isFeatureOptionsStepReplacementEnabled ? Strings.GetString(Strings.StringIndex.NEW_CONFIGURATION) : Strings.GetString(Strings.StringIndex.DO_NOT_USE_PREVIOUS_CONFIG),
                ConfirmButtonText = Strings.GetString(Strings.StringIndex.YES),
                DontShowAgainCheckboxText = Strings.GetString(Strings.StringIndex.SELECT_OPTION_NEXT_TIME),
            };

            // The same variable is reassigned, but each delegate is handed to its command before
            // the next assignment, so every command keeps its own action.
            Action<object> executeCancel;
            if (!_isFeatureOptionsStepReplacementEnabled)
            {
                executeCancel = (x) => _controller.GoNext();
                viewModel.DoNotUseSavedConfig = new RelayCommand(executeCancel);
                executeCancel = (x) => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
                viewModel.Cancel = new RelayCommand(executeCancel);
            }
            else
            {
                executeCancel = (x) => Reset();
                viewModel.DoNotUseSavedConfig = new RelayCommand(executeCancel);
                executeCancel = (x) => Reset(true);
                viewModel.Cancel = new RelayCommand(executeCancel);
            }

            Action<object> executeConfirm = (x) => RunFromSavedConfig();
            viewModel.UseSavedConfig = new RelayCommand(executeConfirm);
            return viewModel;
        }

        /// <summary>
        /// Settings are reset before navigating, so moving in either direction starts from cleared
        /// collector settings.
        /// </summary>
        private void Reset(bool moveBack = false)
        {
            AppRunner.ResetCollectorSettings();
            if (!moveBack)
            {
                _controller.GoNext();
            }
            else
            {
                _controller.GoBack();
            }
        }

        private void RunFromSavedConfig()
        {
            // The mode is set to PreConfig before GoNext, and some branches then change it to
            // Manual, always before RunFromSavedConfig is called.
            AppRunner.Settings.CollectorMode = Utility.Classes.CollectorMode.PreConfig;
            PreConfigConnection service = new PreConfigConnection();
            if (!_isFeatureOptionsStepReplacementEnabled)
            {
                AppRunner.Settings.OutputOption = service.GetOutput;
                // The flag passed is true unless the saved output is inventory mode; in inventory
                // mode the collector mode is then switched back to Manual.
                _controller.GoNext(AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode);

                if (service.GetOutput == CollectorRunOutputOptions.InventoryMode)
                {
                    AppRunner.Settings.CollectorMode = CollectorMode.Manual;
                }
            }
            
            if (_isFeatureOptionsStepReplacementEnabled)
            {
                // With the toggle on, the controller always receives true and the mode always
                // becomes Manual, whatever the saved output is.
                _controller.GoNext(true);
                AppRunner.Settings.CollectorMode = CollectorMode.Manual;
            }

            AppRunner.RunFromSavedConfig(service);
        }

        private void BeginProcessingFromSavedConfig()
        {
            AppRunner.RunFromSavedConfig(null);
        }

        private void GoBackStep()
        {
            if (!AppRunner.IdentityConfirm && MetaFileHelper.MetaFileDetected)
            {
                Settings.Default.IdentityAccepted = false;
                Settings.Default.Save();
            }
            else {
                if (!Helper.MetaFileHelper.IsUnregisteredUser)
                {
                    Settings.Default.EulaAccepted = false;
                }
                else
                {
                    Settings.Default.EulaPEAccepted = false;
                }
                Settings.Default.Save();
            }

            _controller.GoBack();
        }

        /// <summary>
        /// Records and saves that the previous configuration should be ignored.
        /// </summary>
        public void CreateHideSavedConfigFile()
        {
            Settings.Default.IgnoredPreviousConfig = true;
            Settings.Default.Save();
        }
    }
}
