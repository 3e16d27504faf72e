/*
 * Backs the upload options panel: it loads the labels, seeds the option bindings from the shared
 * config model and writes user changes back to that model. The wizard then reads UploadOption from
 * the model when Next is clicked. The panel also consumes a one-shot workloads flag, which
 * switches its modes and can hide the anonymize choice. Next and Cancel only raise events, and the
 * subscriber decides where they lead.
 */
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Tasks = System.Threading.Tasks;

namespace SeltaRio.SyvoVel.UploadOptions.Impl
{
    public class UploadOptionsViewModel : IUploadOptionsViewModel
    {
        #region public properties

        public NotifyObject<bool> IsProcessing { get; set; }
        public string Title { get; set; }
        public string HeaderText { get; set; }
        public string UseWebServiceLabel { get; set; }
        public string UseWebServiceNotes { get; set; }
        public string UploadLabel { get; set; }
        public string UploadNotes { get; set; }
        public string InventoryModeLabel { get; set; }
        public string InventoryModeNotes { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public string AnonymizeLabel { get; set; }
        public bool IsAnonymizeVisible { get; set; }
        public bool CanGoBack { get; set; }
        public bool SyvoVelMode { get; set; }
        public bool OfflineUploadMode { get; set; }
        public bool UnregisteredRestriction { get; set; }
        public NotifyObject<bool> AnonymizeEnabled { get; set; }
        /// <summary>
        /// Bound selection of the run mode. Every change is pushed into the config model by
        /// RunOptionChanged.
        /// </summary>
        public NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }

        #endregion

        #region Constructor

        public UploadOptionsViewModel(ISyvoVelConfigModel syvoVelConfigModel,
                                        IMetaConfiguration metaConfiguration,
                                        IAppRunner appRunner)
        {
            _syvoVelConfigModel = syvoVelConfigModel;
            _metaConfiguration = metaConfiguration;
            _appRunner = appRunner;

            Initialize();
        }

        #endregion

        #region events

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        #endregion

        #region private methods

        private void Initialize()
        {
            InitializeLabels();

            // Getting the value before reseting
            var workloadsEnabled = WorkloadsDataContext.GetValue("IsWorkloadsCollection") is bool isWorkloadsCollection && isWorkloadsCollection;
            // Resetting the flag makes it one-shot: a later construction reads false unless the
            // flag is set again. A missing or non-bool value also counts as false, through the
            // pattern match above.
            WorkloadsDataContext.Upsert("IsWorkloadsCollection", false);

            // Both modes are on unless the panel was opened for a workloads collection.
            OfflineUploadMode = !workloadsEnabled;
            SyvoVelMode = !workloadsEnabled;
            IsProcessing = new NotifyObject<bool>();
            UnregisteredRestriction = _metaConfiguration.IsUnregisteredUser;
            // All three conditions must hold. A workloads collection or either feature toggle
            // being off hides the anonymize option.
            IsAnonymizeVisible = !workloadsEnabled
                                 && _appRunner.IsFeatureToggleEnabled("02-2026_18263_OP_CPP_MIGRATION_PH2")
                                 && _appRunner.IsFeatureToggleEnabled("08-19_LO7704_ANONYMIZE_DATA");

            // Seeded before the handler is attached, so the initial value is not written back to
            // the config.
            AnonymizeEnabled = new NotifyObject<bool>()
            {
                Value = _syvoVelConfigModel.Configuration.Value.Anonymize,
            };
            AnonymizeEnabled.PropertyChanged += AnonymizeEnabledChanged;

            // Same order as above: seed from the config first, then subscribe to changes.
            RunOption = new NotifyObject<CollectorRunOutputOptions>()
            {
                Value = _syvoVelConfigModel.Configuration.Value.UploadOption
            };
            RunOption.PropertyChanged += RunOptionChanged;

            // Next and Cancel can always run and do nothing but raise their events.
            NextButtonAction = new RelayCommand(canExecute => true, execute => NextClicked?.Invoke(this, EventArgs.Empty));
            CancelButtonAction = new RelayCommand(canExecute => true, execute => CancelClicked?.Invoke(this, EventArgs.Empty));
            // Whether Back can run is read from CanGoBack each time the command is queried.
            BackButtonAction = new RelayCommand(canExecute => CanGoBack, execute => { });
        }

        /// <summary>
        /// Sets UploadOption and assigns the value back through the Configuration.Value setter.
        /// Example: choosing InventoryMode makes the wizard's Next handler go to saved settings or
        /// server discovery.
        /// </summary>
        private void RunOptionChanged(object sender, PropertyChangedEventArgs e)
        {
            var newConfig = _syvoVelConfigModel.Configuration.Value;
            newConfig.UploadOption = RunOption.Value;
            _syvoVelConfigModel.Configuration.Value = newConfig;
        }

        /// <summary>
        /// Unlike RunOptionChanged, this edits Anonymize on the current config value in place and
        /// does not reassign Configuration.Value.
        /// </summary>
        private void AnonymizeEnabledChanged(object sender, PropertyChangedEventArgs e)
        {
            _syvoVelConfigModel.Configuration.Value.Anonymize = AnonymizeEnabled.Value;
        }

        private void InitializeLabels()
        {
            // The title is a fixed literal. All other labels come from Strings.
            Title = "Upload Options";
            HeaderText = Strings.GetString(Strings.StringIndex.STR_OP_360_UPLOAD_OPTIONS_NOTE);
            UseWebServiceLabel = Strings.GetString(Strings.StringIndex.STR_OP_360_WEBSERVICES_CHECKBOX);
            UseWebServiceNotes = Strings.GetString(Strings.StringIndex.STR_OP_360_WEBSERVICES_NOTES);
            UploadLabel = Strings.GetString(Strings.StringIndex.UPLOAD_NOW_LABEL);
            UploadNotes = Strings.GetString(Strings.StringIndex.UPLOAD_NOW_NOTES);
            InventoryModeLabel = Strings.GetString(Strings.StringIndex.INVENTORY_MODE_LABEL);
            InventoryModeNotes = Strings.GetString(Strings.StringIndex.INVENTORY_MODE_NOTES);
            AnonymizeLabel = Strings.GetString(Strings.StringIndex.ANONYMIZE_LABEL);
            BackButtonText = Strings.GetString(Strings.StringIndex.BACK_BUTTON);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL_BUTTON);
            NextButtonText = Strings.GetString(Strings.StringIndex.NEXT_BUTTON);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Changes in visibility need no work here, so an already completed task is returned.
        /// </summary>
        public Tasks.Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Drops all event subscribers and detaches the two handlers attached in Initialize.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;

            AnonymizeEnabled.PropertyChanged -= AnonymizeEnabledChanged;
            RunOption.PropertyChanged -= RunOptionChanged;
        }

        #endregion

        #region private fields

        readonly ISyvoVelConfigModel _syvoVelConfigModel;
        readonly IMetaConfiguration _metaConfiguration;
        readonly IAppRunner _appRunner;

        #endregion
    }
}
