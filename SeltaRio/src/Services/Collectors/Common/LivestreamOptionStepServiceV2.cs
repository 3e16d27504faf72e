/*
 * Builds the data for the wizard step where the user picks how collected data leaves the machine,
 * and turns that choice into application settings. The constructor assembles the view model once
 * from the collection type, feature toggles and settings. GetViewModel hands it out after a
 * one-time workloads check. Next stores the chosen output option and anonymize flag before asking
 * the controller to advance, Back goes to the controller, and Cancel resets the whole collector
 * process.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Common
{
    public class LivestreamOptionStepServiceV2 : BaseModalService
    {
        private LivestreamOptionStepControllerV2 _controller;
        private bool _configFileFound;
        /// <summary>
        /// The button lambdas read this field, not a captured copy, so they always act on whatever
        /// instance it holds when clicked.
        /// </summary>
        private LivestreamOptionStepViewModel viewModel;

        private CollectionTypeHelper CollectionTypeInstance => CollectionTypeHelper.Instance;

        public LivestreamOptionStepServiceV2(LivestreamOptionStepControllerV2 controller)
        {
            _controller = controller;
            _configFileFound = AppRunner.Settings.SavedConfigDetected;
            CreateViewModel();
        }

        private void CreateViewModel()
        {
            CollectionType collectionType = AppRunner.Settings.CurrentCollectionType;
            viewModel = new LivestreamOptionStepViewModel();

            // Types with livestream support get the full label set, including inventory mode and
            // the SyvoVel flag. Others get the limited labels, with the inventory texts unset
            // and SyvoVelMode left at its default.
            if (CollectionTypeInstance.HasLivestreamCapabilities(collectionType))
            {
                viewModel = GetLivestreamViewModel();
            }
            else
            {
                viewModel = GetUploadOnlyViewModel();
            }

            viewModel.BackButtonText = Strings.GetString(StringIndex.GLOBAL_BUTTON_BACK);
            viewModel.CancelButtonText = Strings.GetString(StringIndex.GLOBAL_BUTTON_CANCEL);
            viewModel.NextButtonText = Strings.GetString(StringIndex.GLOBAL_BUTTON_NEXT);
            // Streaming upload is preselected, and GoNextStep compares against it to choose the
            // flag it passes to the controller.
            viewModel.RunOption = new NotifyObject<CollectorRunOutputOptions>() { Value = CollectorRunOutputOptions.UploadNow };
            viewModel.UnregisteredRestriction = MetaFileHelper.IsUnregisteredUser;

            Action<object> NextBtnAction = (x) =>
            {
                GoNextStep(viewModel);
            };

            viewModel.NextButtonAction = new RelayCommand(NextBtnAction);

            Action<object> CancelBtnAction = (x) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            };

            viewModel.CancelButtonAction = new RelayCommand(CancelBtnAction);

            var savedOptionsOn = AppRunner.IsFeatureToggleEnabled("09-19_LO7614_SAVEDOPTIONS_COLLECTOR");

            // Back is allowed for any non-SyvoVel run except NetApp and Isilon. It is also
            // allowed for an SyvoVel run that found a saved config while the saved-options
            // toggle is off. For example, a NetApp run gets false, and an SyvoVel run with a
            // saved config gets true only with the toggle off.
            viewModel.CanGoBack = (!AppRunner.Settings.IsSyvoVel && AppRunner.Settings.CurrentCollectionType != CollectionType.NetApp && AppRunner.Settings.CurrentCollectionType != CollectionType.Isilon) || (AppRunner.Settings.IsSyvoVel && AppRunner.Settings.SavedConfigDetected && !savedOptionsOn);

            Action<object> BackBtnAction = (x) =>
            {
                _controller.GoBack();
            };
            viewModel.BackButtonAction = new RelayCommand(BackBtnAction);

            // The checkbox starts from the current application setting, and the option shows only
            // for SyvoVel runs with its toggle on.
            viewModel.IsAnonymizeVisible = AppRunner.IsFeatureToggleEnabled("08-19_LO7704_ANONYMIZE_DATA") && AppRunner.Settings.IsSyvoVel;
            viewModel.AnonymizeLabel = Strings.GetString(StringIndex.GLOBAL_ANONYMIZE_DATA);
            viewModel.AnonymizeEnabled = new NotifyObject<bool>() { Value = AppRunner.IsAnonymizeEnabled() };
        }

        public LivestreamOptionStepViewModel GetViewModel()
        {
            CollapseVisibilityWorkloads(viewModel);
            return viewModel;
        }

        public void GoNextStep(LivestreamOptionStepViewModel viewModel)
        {
            // Written before navigating so that later steps can read the chosen option from
            // settings.
            AppRunner.Settings.OutputOption = viewModel.RunOption.Value;
            // While the option is hidden, including after the workloads collapse, the existing
            // anonymize setting is left untouched.
            if (viewModel.IsAnonymizeVisible)
            {
                AppRunner.SetAnonymize(viewModel.AnonymizeEnabled.Value);
            }

            // The controller gets true for every option except UploadNow, for example
            // CreatePackage or InventoryMode.
            _controller.GoNext(viewModel.RunOption.Value != CollectorRunOutputOptions.UploadNow);
        }

        private LivestreamOptionStepViewModel GetLivestreamViewModel()
        {
            return new LivestreamOptionStepViewModel
            {
                HeaderText = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_TITLE),
                UseWebServiceLabel = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_NETWORK),
                UseWebServiceNotes = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_NETWORK_NOTES),
                UploadLabel = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_UPLOAD),
                UploadNotes = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_UPLOAD_NOTES),
                InventoryModeLabel = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_INVENTORY),
                InventoryModeNotes = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_INVENTORY_NOTES),
                SyvoVelMode = AppRunner.Settings.IsSyvoVel
            };
        }

        private LivestreamOptionStepViewModel GetUploadOnlyViewModel()
        {
            return new LivestreamOptionStepViewModel
            {
                HeaderText = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_TITLE),
                UseWebServiceLabel = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_NETWORK_LIMITED),
                UseWebServiceNotes = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_NETWORK_LIMITED_NOTES),
                UploadLabel = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_UPLOAD_LIMITED),
                UploadNotes = Strings.GetString(StringIndex.GARTATRO_CONFIGURATION_MODE_UPLOAD_LIMITED_NOTES)
            };
        }

        /// <summary>
        /// Collapse workloads, issue locked to prevent clash with anonymize data.
        /// </summary>
        private void CollapseVisibilityWorkloads(LivestreamOptionStepViewModel viewModel)
        {
            // A missing key or a non-bool value counts as false. Only an explicit true hides the
            // anonymize, SyvoVel and offline upload parts, and they stay hidden on this
            // instance.
            if (WorkloadsDataContext.GetValue("IsWorkloadsCollection") is bool b && b)
            {
                viewModel.IsAnonymizeVisible = false;
                viewModel.SyvoVelMode = false;
                viewModel.OfflineUploadMode = false;
            }
            // Cleared on every call, so a workloads flag affects only the first GetViewModel call
            // after it was set.
            WorkloadsDataContext.Upsert("IsWorkloadsCollection", false);
        }
    }
}
