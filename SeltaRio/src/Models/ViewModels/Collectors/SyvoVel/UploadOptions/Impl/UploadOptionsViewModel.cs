/*
 * Backs the upload options wizard panel. It loads localized labels, copies the config model's
 * upload option and anonymize flag into bindable NotifyObject values, and exposes Next, Cancel and
 * Back commands. Next and Cancel only raise events for the wizard host to handle. Back can execute
 * only when CanGoBack is true and does nothing when run. Changes to RunOption are written back
 * into the config model, so the host's navigation handlers read the chosen option when a button is
 * clicked.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.UploadOptions.Impl
{
    public class UploadOptionsViewModel : IUploadOptionsViewModel
    {
        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        /// <summary>
        /// Created in Initialize and never set again by this class.
        /// </summary>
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

        /// <summary>
        /// Copied once from the meta configuration at construction, so later changes there are not
        /// seen.
        /// </summary>
        public bool UnregisteredRestriction { get; set; }

        public NotifyObject<bool> AnonymizeEnabled { get; set; }

        /// <summary>
        /// Setting Value writes the option back to the config model through RunOptionChanged.
        /// </summary>
        public NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }

        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly IMetaConfiguration _metaConfiguration;

        public UploadOptionsViewModel(ISyvoVelConfigModel syvoVelConfigModel, IMetaConfiguration metaConfiguration)
        {
            _syvoVelConfigModel = syvoVelConfigModel;
            _metaConfiguration = metaConfiguration;

            Initialize();
        }

        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }

        /// <summary>
        /// Visibility changes need no work here, so this returns an already completed task.
        /// </summary>
        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Drops all subscribers and detaches from both NotifyObjects, so later changes no longer
        /// reach the config model.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            AnonymizeEnabled.PropertyChanged -= AnonymizeEnabledChanged;
            RunOption.PropertyChanged -= RunOptionChanged;
        }

        private void Initialize()
        {
            InitializeLabels();
            // These flags are fixed to true at construction and are not changed anywhere else in
            // this class.
            OfflineUploadMode = true;
            SyvoVelMode = true;
            IsProcessing = new NotifyObject<bool>();
            UnregisteredRestriction = _metaConfiguration.IsUnregisteredUser;
            IsAnonymizeVisible = true;

            // The initial value is set before the handler is attached, so loading it does not
            // trigger a write back to the config.
            AnonymizeEnabled = new NotifyObject<bool>
            {
                Value = _syvoVelConfigModel.Configuration.Value.Anonymize
            };
            AnonymizeEnabled.PropertyChanged += AnonymizeEnabledChanged;

            RunOption = new NotifyObject<CollectorRunOutputOptions>
            {
                Value = _syvoVelConfigModel.Configuration.Value.UploadOption
            };

            RunOption.PropertyChanged += RunOptionChanged;

            NextButtonAction = new RelayCommand
            (
                canExecute => true,
                execute =>
                {
                    NextClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            CancelButtonAction = new RelayCommand
            (
                canExecute => true,
                execute =>
                {
                    CancelClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            // Enabled only when CanGoBack is true, which this class never sets; the execute action
            // just returns, and BackClicked is never raised here.
            BackButtonAction = new RelayCommand
            (
                canExecute => CanGoBack,
                execute =>
                {
                    return;
                }
            );
        }

        /// <summary>
        /// Reads the config, sets UploadOption and assigns the config back through the Value
        /// setter. For example, picking CreatePackage makes the host's next Next click open the
        /// save package panel.
        /// </summary>
        private void RunOptionChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentConfig = _syvoVelConfigModel.Configuration.Value;
            currentConfig.UploadOption = RunOption.Value;
            _syvoVelConfigModel.Configuration.Value = currentConfig;
        }

        /// <summary>
        /// Copies the anonymize checkbox state into the config's Anonymize flag on every change.
        /// </summary>
        private void AnonymizeEnabledChanged(object sender, PropertyChangedEventArgs e)
        {
            var config = _syvoVelConfigModel.Configuration.Value;
            config.Anonymize = AnonymizeEnabled.Value;
        }

        /// <summary>
        /// Title stays empty, and every other label comes from the Strings table by index.
        /// </summary>
        private void InitializeLabels()
        {
            Title = string.Empty;
            HeaderText = Strings.GetString(Strings.StringIndex.WS_RUNNING_SYVOVEL_HEADER);
            UseWebServiceLabel = Strings.GetString(Strings.StringIndex.SELECT_SYVOVEL_INVENTORY_MODE);
            UseWebServiceNotes = Strings.GetString(Strings.StringIndex.SELECT_SYVOVEL_INVENTORY_MODE_DESCRIPTION);
            UploadLabel = Strings.GetString(Strings.StringIndex.CREATE_PACKAGE);
            UploadNotes = Strings.GetString(Strings.StringIndex.CREATE_PACKAGE_DESCRIPTION);
            InventoryModeLabel = Strings.GetString(Strings.StringIndex.CREATE_INVENTORY_REPORT);
            InventoryModeNotes = Strings.GetString(Strings.StringIndex.CREATE_INVENTORY_REPORT_DESCRIPTION);
            AnonymizeLabel = Strings.GetString(Strings.StringIndex.ANONYMIZE_DATA);
            BackButtonText = Strings.GetString(Strings.StringIndex.BACK_BUTTON);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL_BUTTON);
            NextButtonText = Strings.GetString(Strings.StringIndex.NEXT_BUTTON);
        }
    }
}
