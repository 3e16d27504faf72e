/*
 * Builds the output options step, where the user picks how collected data leaves the tool, and
 * records that choice in the shared settings. The view model is built once in the constructor.
 * Collection types with livestream capabilities get web service, upload and inventory options, and
 * all others get upload-now and backup options. Both kinds share the buttons, the default run
 * option and the anonymize settings. GetViewModel returns that same instance each time after
 * applying the workloads check. GoNextStep saves the chosen output option and anonymize choice,
 * then tells the controller whether the choice differs from UploadNow.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Collectors.Shared
{
    public class LivestreamOptionStepService : BaseModalService
    {
        private LivestreamOptionStepController _controller;
        private bool _configFileFound;

        private LivestreamOptionStepViewModel viewModel;

        private CollectionTypeHelper CollectionTypeInstance
        {
            get
            {
                return SingeltonBase<CollectionTypeHelper>.Instance;
            }
        }

        public LivestreamOptionStepService(LivestreamOptionStepController controller)
        {
            _controller = controller;
            _configFileFound = AppRunner.Settings.SavedConfigDetected;
            CreateViewModel();
        }

        private void CreateViewModel()
        {
            CollectionType collectionType = AppRunner.Settings.CurrentCollectionType;

            viewModel = new LivestreamOptionStepViewModel();

            if (CollectionTypeInstance.HasLivestreamCapabilities(collectionType))
            {
                viewModel = GetLivestreamViewModel();
            }
            else
            {
                viewModel = GetUploadOnlyViewModel();
            }

            viewModel.BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack);
            viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.ButtonCancel);
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext);

            // Every run starts with UploadNow selected, whichever set of options is shown.
            viewModel.RunOption = new NotifyObject<CollectorRunOutputOptions>() { Value = CollectorRunOutputOptions.UploadNow };

            viewModel.UnregisteredRestriction = MetaFileHelper.IsUnregisteredUser;

            viewModel.NextButtonAction = new RelayCommand(x => GoNextStep(viewModel));
            viewModel.CancelButtonAction = new RelayCommand(x =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, clearFileAndFolderList: true);
            });

            bool isToggleOff = AppRunner.IsFeatureToggleEnabled("09-19_LO7614_SAVEDOPTIONS_COLLECTOR");
            // Back is allowed for runs that are not SyvoVel, except NetApp and Isilon.
            // SyvoVel runs allow Back only when a saved configuration was detected and the
            // feature toggle is not enabled, since isToggleOff holds whether the toggle is
            // enabled.
            viewModel.CanGoBack = (!AppRunner.Settings.IsSyvoVel
                && AppRunner.Settings.CurrentCollectionType != CollectionType.NetApp
                && AppRunner.Settings.CurrentCollectionType != CollectionType.Isilon) ||
                (AppRunner.Settings.IsSyvoVel && AppRunner.Settings.SavedConfigDetected && !isToggleOff);

            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());

            // Anonymize is shown only for SyvoVel runs with its feature toggle on, and the
            // check box starts from the current anonymize setting.
            viewModel.IsAnonymizeVisible = AppRunner.IsFeatureToggleEnabled("08-19_LO7704_ANONYMIZE_DATA") && AppRunner.Settings.IsSyvoVel;
            viewModel.AnonymizeLabel = Strings.GetString(Strings.StringIndex.LiveStreamOption_AnonymizeData);
            viewModel.AnonymizeEnabled = new NotifyObject<bool>() { Value = AppRunner.IsAnonymizeEnabled() };
        }

        public LivestreamOptionStepViewModel GetViewModel()
        {
            CollapseVisibilityWorkloads(viewModel);
            return viewModel;
        }

        public void GoNextStep(LivestreamOptionStepViewModel viewModel)
        {
            AppRunner.Settings.OutputOption = viewModel.RunOption.Value;
            // The anonymize choice is saved only when the option was shown, so a hidden option
            // leaves the existing setting unchanged.
            if (viewModel.IsAnonymizeVisible)
            {
                AppRunner.SetAnonymize(viewModel.AnonymizeEnabled.Value);
            }

            // Passes true for any option other than UploadNow, and false for UploadNow.
            _controller.GoNext(viewModel.RunOption.Value != CollectorRunOutputOptions.UploadNow);
        }

        private LivestreamOptionStepViewModel GetLivestreamViewModel()
        {
            return new LivestreamOptionStepViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TextCollectorOptions),

                UseWebServiceLabel = Strings.GetString(Strings.StringIndex.TextUseWebService),
                UseWebServiceNotes = Strings.GetString(Strings.StringIndex.TextUseWebServiceDetails),

                UploadLabel = Strings.GetString(Strings.StringIndex.TextUploadData),
                UploadNotes = Strings.GetString(Strings.StringIndex.TextUploadDataDetails),

                InventoryModeLabel = Strings.GetString(Strings.StringIndex.TextDiscovery),
                InventoryModeNotes = Strings.GetString(Strings.StringIndex.TextDiscoveryDetails),
                SyvoVelMode = AppRunner.Settings.IsSyvoVel,
            };
        }

        private LivestreamOptionStepViewModel GetUploadOnlyViewModel()
        {
            return new LivestreamOptionStepViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TextCollectorOptions),
                UseWebServiceLabel = Strings.GetString(Strings.StringIndex.TextUploadNow),
                UseWebServiceNotes = Strings.GetString(Strings.StringIndex.TextUseWebServiceUploadOnlyDetails),
                UploadLabel = Strings.GetString(Strings.StringIndex.TextBackupData),
                UploadNotes = Strings.GetString(Strings.StringIndex.TextBackupDataDetails)
            };
        }

        private void CollapseVisibilityWorkloads(LivestreamOptionStepViewModel viewModel)
        {
            // The workloads flag is read as a nullable bool, so a missing value or a value of
            // another type counts as false.
            var isWorkloadsCollection = WorkloadsDataContext.GetValue("IsWorkloadsCollection") as bool?;

            if (isWorkloadsCollection.HasValue && isWorkloadsCollection.Value)
            {
                viewModel.IsAnonymizeVisible = false;
                viewModel.SyvoVelMode = false;
                viewModel.OfflineUploadMode = false;
            }
            // The flag is reset to false on every call, so it affects only the first GetViewModel
            // after it was set. Because the view model is cached, options hidden on that call stay
            // false on later calls.
            WorkloadsDataContext.Upsert("IsWorkloadsCollection", false);
        }
    }
}
