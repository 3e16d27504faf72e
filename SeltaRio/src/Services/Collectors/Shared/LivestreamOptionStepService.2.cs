using System.Windows;

using DotNetPLog;

using SeltaRio.Controllers.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Shared;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    /// <summary>
    /// Step where the user chooses upload now, an upload kit, or inventory mode. Labels differ for
    /// collection types without livestream capability.
    /// </summary>
    public class LivestreamOptionStepService : BaseModalService
    {
        #region Fields

        /// <summary>
        /// Instance of controller. Handles navigation logic 
        /// </summary>
        private LivestreamOptionStepController _controller;

        /// <summary>
        /// Is a saved configuration detected
        /// </summary>
        private bool _configFileFound;

        /// <summary>
        /// The stored view model for liveStreamStepOption
        /// </summary>
        private LivestreamOptionStepViewModel viewModel;

        #endregion
        #region Properties

        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for LivestreamOptionStepService. Initializes local fields, and GUI logic.
        /// </summary>
        /// <param name="controller">Instance of livestream option step controller, provides logic for navigation</param>
        public LivestreamOptionStepService(LivestreamOptionStepController controller)
        {
            _controller = controller;
            // The saved-config flag and the view model are captured once, at construction.
            // GetViewModel returns this same instance afterwards.
            _configFileFound = AppRunner.Settings.SavedConfigDetected;
            CreateViewModel();
        }
        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Creates the viewmodel for LiveStreamOptionStep, populating it with titles, and creating handlers
        /// to be passed into the GUI
        /// </summary>
        private void CreateViewModel()
        {
            CollectionType type = AppRunner.Settings.CurrentCollectionType;
            // This instance is replaced straight away by one of the branches below.
            viewModel = new LivestreamOptionStepViewModel();
            if (CollectionTypeInstance.HasLivestreamCapabilities(type))
            {
                viewModel = GetLivestreamViewModel();
            }
            else
            {
                viewModel = GetUploadOnlyViewModel();
            }

            viewModel.BackButtonText = Strings.GetString(StringIndex.BACK_BUTTON);
            viewModel.CancelButtonText = Strings.GetString(StringIndex.CANCEL_BUTTON);
            viewModel.NextButtonText = Strings.GetString(StringIndex.NEXT_BUTTON);

            // Every run starts with UploadNow selected, whatever was chosen before.
            viewModel.RunOption = new NotifyObject<CollectorRunOutputOptions>() { Value = CollectorRunOutputOptions.UploadNow };
            viewModel.UnregisteredRestriction = MetaFileHelper.IsUnregisteredUser;
            viewModel.NextButtonAction = new RelayCommand((x) => GoNextStep(viewModel));
            viewModel.CancelButtonAction = new RelayCommand((x) => AppRunner.ResetCollectorProcess());

            bool isSavedOptionToggleOn = AppRunner.IsFeatureToggleEnabled("09-19_LO7614_SAVEDOPTIONS_COLLECTOR");

            // Going back is enabled for all collectors except OPM, NetApp and Isilon; for OPM only if a saved config is available and the saved options toggle is off
            viewModel.CanGoBack = ((AppRunner.Settings.CurrentCollectionType is not CollectionType.SyvoVel) && (AppRunner.Settings.CurrentCollectionType is not CollectionType.NetApp) && (AppRunner.Settings.CurrentCollectionType is not CollectionType.Isilon)
                || (((AppRunner.Settings.CurrentCollectionType is CollectionType.SyvoVel) && AppRunner.Settings.SavedConfigDetected) && !isSavedOptionToggleOn));

            viewModel.BackButtonAction = new RelayCommand((x) => { _controller.GoBack(); });
            viewModel.IsAnonymizeVisible = AppRunner.IsFeatureToggleEnabled("08-19_LO7704_ANONYMIZE_DATA") && AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel;
            viewModel.AnonymizeLabel = Strings.GetString(StringIndex.OP_COLLECTOR_ANONYMIZE);
            viewModel.AnonymizeEnabled = new NotifyObject<bool>() { Value = AppRunner.IsAnonymizeEnabled() };
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets the current stored instance of CreateViewModel
        /// </summary>
        /// <returns> an instance of the LiveStreamOptionStepViewModel</returns>
        public LivestreamOptionStepViewModel GetViewModel()
        {
            // Workload visibility is applied on every fetch, not at construction, because the
            // workloads flag can be set between visits.
            CollapseVisibilityWorkloads(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Sets local value and passes selected workloads to navigation (LinkListBaseController).
        /// and moves user to next view state
        /// </summary>
        public void GoNextStep(LivestreamOptionStepViewModel viewModel)
        {
            AppRunner.Settings.OutputOption = viewModel.RunOption.Value;

            // Anonymization is only applied when its checkbox was shown. Otherwise the existing
            // setting is left unchanged.
            if (viewModel.IsAnonymizeVisible)
            {
                AppRunner.SetAnonymize(viewModel.AnonymizeEnabled.Value);
            }

            // The flag is true for every option except UploadNow, and the controller uses it to
            // pick the next step.
            _controller.GoNext(viewModel.RunOption.Value is not CollectorRunOutputOptions.UploadNow);
        }
        #endregion
        #region Helpers

        /// <summary>
        /// Gets Livestream selected options for LiveStreamOptionStepViewModel
        /// </summary>
        /// <returns>A livestreamoptionstepviewmodel</returns>
        private LivestreamOptionStepViewModel GetLivestreamViewModel()
        {
            return new LivestreamOptionStepViewModel()
            {
                HeaderText = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_HEADER),
                UseWebServiceLabel = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_NOW_HEADER),
                UseWebServiceNotes = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_NOW_DESCRIPTION),
                UploadLabel = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_KIT_HEADER),
                UploadNotes = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_KIT_DESCRIPTION),
                InventoryModeLabel = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_INVENTORY_MODE_HEADER),
                InventoryModeNotes = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_INVENTORY_MODE_DESCRIPTION),
                SyvoVelMode = AppRunner.Settings.CurrentCollectionType is CollectionType.SyvoVel,
            };
        }

        /// <summary>
        /// Gets Upload only selected options for LiveStreamOptionStepViewModel
        /// </summary>
        /// <returns>A livestreamoptionstepviewmodel</returns>
        private LivestreamOptionStepViewModel GetUploadOnlyViewModel()
        {
            return new LivestreamOptionStepViewModel()
            {
                HeaderText = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_HEADER),
                UseWebServiceLabel = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_NOW_CLOUD_ONLY_HEADER),
                UseWebServiceNotes = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_NOW_CLOUD_ONLY_DESCRIPTION),
                UploadLabel = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_KIT_CLOUD_ONLY_HEADER),
                UploadNotes = Strings.GetString(StringIndex.LIVESTREAM_OPTION_STEP_UPLOAD_KIT_CLOUD_ONLY_DESCRIPTION),
            };
        }

        /// <summary>
        ///  Turn off Unnecessary Visibilities for Performance-type Collection
        /// </summary>
        private void CollapseVisibilityWorkloads(LivestreamOptionStepViewModel viewModel)
        {
            bool? isWorkloadsCollection = WorkloadsDataContext.GetValue("IsWorkloadsCollection") as bool?;
            // A missing or non-bool value is treated as not a workloads collection.
            if (isWorkloadsCollection.HasValue && isWorkloadsCollection.Value)
            {
                viewModel.IsAnonymizeVisible = false;
                viewModel.SyvoVelMode = false;
                viewModel.OfflineUploadMode = false;
            }

            // The flag is reset after each read, so it only affects the next fetch of this view
            // model.
            WorkloadsDataContext.Upsert("IsWorkloadsCollection", false);
        }
        #endregion

        #endregion
    }
}
