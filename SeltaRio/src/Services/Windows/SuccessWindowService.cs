/*
 * Builds the view model for the window shown after a collector run completes. It holds labelled
 * run details, a message chosen by output option and upload outcome, and two commands: one resets
 * the collector back to the main menu and the other shuts the application down. All values are
 * read from AppRunner settings, meta-file data and the target manager at the moment GetViewModel
 * is called.
 */
using DotNetPLog;

using SeltaRio.Controllers.Windows;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

using System;

namespace SeltaRio.Services.Windows
{
    public class SuccessWindowService : BaseModalService
    {
        private SuccessWindowController _controller;

        private bool _isGuestVMPerfEnabled;

        public SuccessWindowService(SuccessWindowController controller)
        {
            _controller = controller;
            // Read once at construction. Together with collection type, output option and VM count
            // it decides IsGuestVMPerfEnabled, and on its own it sets IsToggleVMOn.
            _isGuestVMPerfEnabled = AppRunner.IsFeatureToggleEnabled("10-19_LO-9732_GUESTVMPERF_COLLECTOR");
        }

        public SuccessWindowViewModel GetViewModel()
        {
            long countVmsUnderPerfCollection = _targetManager.GetCountVMsUnderPerformanceCollection(); // Counts VMs under performance collection

            // TimeElapsed shows the configured Duration, the same value as the Duration field, not
            // a measured time. VMsScanned uses the performance-collection count both inside its
            // label and as its value.
            SuccessWindowViewModel result = new SuccessWindowViewModel()
            {
                StartTime = new Field<DateTime>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunStartTime), Value = AppRunner.StartTime },
                ProjectedEndTime = new Field<DateTime>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunProjectedEndTime), Value = AppRunner.StartTime + AppRunner.Settings.Duration },
                CollectorRunName = new StringField() { Label = Strings.GetString(Strings.StringIndex.CollectorRunName), Value = AppRunner.GetCollectorRunName() },
                Duration = new Field<TimeSpan>() { Label = Strings.GetString(Strings.StringIndex.Duration), Value = AppRunner.Settings.Duration },
                GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.GoToMainMenu),
                QuitButtonText = Strings.GetString(Strings.StringIndex.Quit),
                IsGuestVMPerfEnabled = new Field<bool> { Value = _isGuestVMPerfEnabled && AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel && AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode && countVmsUnderPerfCollection > 0 },
                IsToggleVMOn = new Field<bool> { Value = _isGuestVMPerfEnabled },
                TimeElapsed = new Field<TimeSpan>() { Label = string.Format(Strings.GetString(Strings.StringIndex.SuccessWindowTimeElapsed)), Value = AppRunner.Settings.Duration},
                VMsScanned = new Field<long> { Label = string.Format(Strings.GetString(Strings.StringIndex.CollectorRunVMPerformanceCollectionVMCount), countVmsUnderPerfCollection), Value = countVmsUnderPerfCollection }
            };

            // There are three cases, each formatted with the application URL: UploadNow without a
            // web service failure, UploadNow after a failure, and any other output option, which
            // gets the generic upload message.
            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow && !AppRunner.WebServiceFailed)
            {
                result.Message = string.Format(Strings.GetString(Strings.StringIndex.SuccessWindowMessageUploadDataNow), MetaFileHelper.AppUrl);
            }
            else if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow && AppRunner.WebServiceFailed)
            {
                result.Message = string.Format(Strings.GetString(Strings.StringIndex.SuccessWindowMessageUploadDataFailed), MetaFileHelper.AppUrl);
            }
            else
            {
                result.Message = string.Format(Strings.GetString(Strings.StringIndex.SuccessWindowMessageUploadData), MetaFileHelper.AppUrl);
            };

            result.CompletedMessage = string.Format(Strings.GetString(Strings.StringIndex.SuccessWindowMessageCollectionCompleted));

            Action<object> goToMainMenuProcedure = new Action<object>(x =>
            {

                // Resets with CollectorRunOutputOptions.None and both flags true. The command has
                // no CanExecute predicate, so the button is always enabled.
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);

            });
            result.GoToMainMenuButtonAction = new RelayCommand(goToMainMenuProcedure);

            Action<object> quitSuccessWindow = new Action<object>(x =>
            {
                // Exits with APP_CLOSED and passes null as the second argument.
                AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED, null);
            });
            result.QuitButtonAction = new RelayCommand(quitSuccessWindow);

            return result;
        }
    }
}
