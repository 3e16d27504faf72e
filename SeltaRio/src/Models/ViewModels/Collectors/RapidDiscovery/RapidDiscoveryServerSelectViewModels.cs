/*
 * View models for a device discovery screen, built from NotifyObject wrappers and ButtonObject
 * instances so each value can be bound on its own. The main view model derives IsInAction and
 * ShowProgress from four busy flags plus IsLoadingAdScan, and the flag wrappers are handed the
 * owner and the names of the computed properties that read them. DeviceDisplay wraps one
 * RapidDiscoveryDevice and is refreshed in place through UpdateDevice. Filters holds one filter
 * row's choices, whose option lists live on RapidDiscoveryFilterViewModel.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums.RapidDiscovery;
using GartaTro.RapidDiscovery.Orchestrator.Common;

namespace SeltaRio.Models.ViewModels.Collectors.RapidDiscovery
{
    /// <summary>
    /// One selectable named entry whose Selected state is a bindable wrapper.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class OuDisplayModel
    {
        /// <summary>
        /// Creates Selected without assigning its value.
        /// </summary>
        public OuDisplayModel(string name)
        {
            Name = name;
            Selected = new NotifyObject<bool>();
        }

        /// <summary>
        /// Chains to the name-only constructor for Name, then sets Selected to the given state.
        /// </summary>
        public OuDisplayModel(string name, bool selected) : this(name)
        {
            Selected =  new NotifyObject<bool>();
            Selected.Value = selected;
        }

        public string Name { get; private set; }
        public NotifyObject<bool> Selected { get; private set; }
    }

    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryFilterViewModel
    {
        /// <summary>
        /// Filters gets an empty collection so rows can be added at once, and OperandSelected gets
        /// a wrapper with no value. The buttons and all option lists are left null for the caller
        /// to fill.
        /// </summary>
        public RapidDiscoveryFilterViewModel()
        {
            Filters = new NotifyObject<ObservableCollection<Filters>>();
            Filters.Value = new ObservableCollection<Filters>();

            OperandSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>>();
        }

        public string NoFiltersText { get; set; }
        public ButtonObject AddFilterButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject ApplyButton { get; set; }

        public NotifyObject<ObservableCollection<Filters>> Filters { get; set; }

        public NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>> OperandSelected { get; set; }
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>> OperandValues { get; set; }
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterField>> FieldValues { get; set; }
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>> ConditionValues { get; set; }
        /// <summary>
        /// Alongside ConditionValues, these two lists are of the same item types as a row's
        /// StatusConditionSelected and StatusSelected.
        /// </summary>
        public ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>> StatusConditionValues { get; set; }
        public ObservableCollection<ComboBoxItemObject<string>> StatusValues { get; set; }
    }

    /// <summary>
    /// One filter row: each choice sits in its own wrapper, so the row's parts can change
    /// independently.
    /// </summary>
    public class Filters
    {
        /// <summary>
        /// The four combo choices are stored as given, null included, and TextSelected starts with
        /// no value. RemoveFilterButton is created without a Title or Command.
        /// </summary>
        public Filters(ComboBoxItemObject<RapidDiscoveryFilterField> fieldSelected, ComboBoxItemObject<RapidDiscoveryCondition> conditionSelected,  ComboBoxItemObject<RapidDiscoveryCondition> statusConditionSelected, ComboBoxItemObject<string> statusSelected)
        {
            RemoveFilterButton = new ButtonObject();

            FieldSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterField>>();
            FieldSelected.Value = fieldSelected;

            ConditionSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>>();
            ConditionSelected.Value = conditionSelected;

            StatusConditionSelected = new NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>>();
            StatusConditionSelected.Value = statusConditionSelected;

            StatusSelected = new NotifyObject<ComboBoxItemObject<string>>();
            StatusSelected.Value = statusSelected;

            TextSelected = new NotifyObject<string>();
        }

        public ButtonObject RemoveFilterButton { get; set; }
        public NotifyObject<ComboBoxItemObject<RapidDiscoveryFilterField>> FieldSelected { get; set; }
        public NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>> ConditionSelected { get; set; }

        public NotifyObject<ComboBoxItemObject<RapidDiscoveryCondition>> StatusConditionSelected { get; set; }
        public NotifyObject<string> TextSelected { get; set; }
        public NotifyObject<ComboBoxItemObject<string>> StatusSelected { get; set; }
    }

    /// <summary>
    /// Main screen state: busy flags, scan progress and cancellation, sort state, filtering,
    /// selection summaries and the action buttons.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryServerSelectViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Backing field for IsLoadingAdScan, which is a plain bool rather than a wrapper.
        /// </summary>
        private bool _isLoadingAdScan;
        public RapidDiscoveryServerSelectViewModel()
        {
            // These strings must match the names of the IsInAction and ShowProgress properties
            // exactly, since they are passed to the flag wrappers as text.
            var showProgress = "ShowProgress";
            var isInAction = "IsInAction";

            // Processing and removing are linked only to IsInAction, while scanning and importing
            // are linked to ShowProgress as well, matching which flags each computed property
            // reads.
            IsProcessing = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, isInAction);
            IsScanning = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, showProgress, isInAction);
            IsRemoving = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, isInAction);
            IsImporting = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, showProgress, isInAction);

            Progress = new NotifyObject<double>();

            CancelScan = new ButtonObject();
            ScanningText = new NotifyObject<string>();

            ShowFilterOptions = new NotifyObject<bool>();

            // Sort state starts without a value, and the four sort buttons have no Title or
            // Command yet.
            SortDirection = new NotifyObject<SortDirection>();
            SortColumn = new NotifyObject<SortColumn>();

            SortHostName = new ButtonObject();
            SortIpAddress = new ButtonObject();
            SortOs = new ButtonObject();
            SortStatus = new ButtonObject();

            FilterCount = new NotifyObject<int>();
        }

        public string NoServersText { get; set; }
        public string NoFilterResultsParagraphOneText { get; set; }
        public string NoFilterResultsParagraphTwoText { get; set; }
        public string OsFootNote { get; set; }

        public NotifyObject<SortDirection> SortDirection { get; set; }
        public NotifyObject<SortColumn> SortColumn { get; set; }

        public ButtonObject SortHostName { get; set; }
        public ButtonObject SortIpAddress { get; set; }
        public ButtonObject SortOs { get; set; }
        public ButtonObject SortStatus { get; set; }

        /// <summary>
        /// True while any busy flag or IsLoadingAdScan is set. For example, with only IsRemoving
        /// true, IsInAction is true while ShowProgress stays false.
        /// </summary>
        public bool IsInAction => IsProcessing.Value || IsScanning.Value || IsRemoving.Value || IsImporting.Value || IsLoadingAdScan ;
        /// <summary>
        /// Only importing and scanning count here, so processing, removing and the directory load
        /// are in action without showing progress.
        /// </summary>
        public bool ShowProgress => IsImporting.Value || IsScanning.Value;

        public NotifyObject<bool> IsProcessing { get; set; }
        public NotifyObject<bool, RapidDiscoveryServerSelectViewModel> IsScanning { get; set; }
        public NotifyObject<bool> IsRemoving { get; set; }
        public NotifyObject<bool, RapidDiscoveryServerSelectViewModel> IsImporting { get; set; }
        /// <summary>
        /// The setter raises the IsInAction change on every set, even when the value does not
        /// change, and raises nothing under its own name.
        /// </summary>
        public bool IsLoadingAdScan 
        {
            get
            {
                return _isLoadingAdScan;
            }
            set {
                _isLoadingAdScan = value;
                base.NotifyPropertyChanged("IsInAction");
            }
        }
        /// <summary>
        /// Plain bool that raises no change notice.
        /// </summary>
        public bool ScanCancelling { get; set; }
        public NotifyObject<double> Progress { get; set; }
        public ButtonObject CancelScan { get; set; }
        public NotifyObject<string> ScanningText { get; set; }
        /// <summary>
        /// Starts null: the constructor creates CancelScan and the progress wrappers but not this
        /// source.
        /// </summary>
        public CancellationTokenSource ProgressCancelToken { get; set; }

        public ServerDataHeader Header { get; set; }
        /// <summary>
        /// ServersList and ServersExist are not created in the constructor and stay null until
        /// assigned, like most buttons in this class.
        /// </summary>
        public NotifyObject<ObservableCollection<DeviceDisplay>> ServersList { get; set; }
        public NotifyObject<bool> ServersExist { get; set; }

        #region Top Scan Buttons
        public ButtonObject IpRangeScanButton { get; set; }
        public ButtonObject SearchActiveDirectoryButton { get; set; }
        public ButtonObject ImportConfigurationButton { get; set; }
        public ButtonObject CredentialManagerButton { get; set; }
        #endregion

        #region Filtering
        public ButtonObject FilterButton { get; set; }
        public NotifyObject<bool> ShowFilterOptions { get; set; }
        public RapidDiscoveryFilterViewModel FilterViewModel { get; set; }
        public NotifyObject<int> FilterCount { get; set; }
        #endregion

        public ButtonObject SelectAllButton { get; set; }
        public ButtonObject RemoveSelectedButton { get; set; }
        public ButtonObject WmiScanButton { get; set; }
        public ButtonObject SshScanButton { get; set; }

        public ButtonObject BackButton { get; set; }
        public ButtonObject SaveConfigurationButton { get; set; }
        public ButtonObject GenerateExcelReportButton { get; set; }

        /// <summary>
        /// These summaries are not computed from ServersList here. They start null and change only
        /// when set from outside, so whoever changes a device's Selected has to keep them in step.
        /// </summary>
        public NotifyObject<bool> AllSelected { get; set; }
        public NotifyObject<bool> PartialSelected { get; set; }
        public NotifyObject<bool> NoneSelected { get; set; }
        public NotifyObject<bool> AnySelected { get; set; }
        public string TotalTargetsText { get; set; }
        public NotifyObject<int> TotalTargets { get; set; }
    }

    /// <summary>
    /// Display row for one discovered device: a fixed Index and Id plus bindable fields refreshed
    /// from a RapidDiscoveryDevice.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceDisplay
    {
        /// <summary>
        /// Every wrapper is created before UpdateDevice runs, because that method writes into their
        /// Value; IpAddressVersion is assigned here and again inside UpdateDevice.
        /// </summary>
        public DeviceDisplay(RapidDiscoveryDevice device, int index)
        {
            Index = index;
            Id = device.Id;

            IpAddressVersion = device.ParsedIpAddress;

            HostName = new NotifyObject<string>();
            IpAddress = new NotifyObject<string>();

            OperatingSystemName = new NotifyObject<string>();
            StatusText = new NotifyObject<string>();
            Status = new NotifyObject<RapidDiscoveryScanStatus>();
            StatusMessage = new NotifyObject<string>();

            Selected = new NotifyObject<bool>();

            UpdateDevice(device);
        }

        /// <summary>
        /// Writes the device's current values into the existing wrappers instead of replacing them,
        /// and leaves Index and Id untouched.
        /// </summary>
        public void UpdateDevice(RapidDiscoveryDevice device)
        {
            HostName.Value = device.HostName;
            IpAddress.Value = device.IpAddress;
            IpAddressVersion = device.ParsedIpAddress;
            OperatingSystemName.Value = device.OperatingSystemName;
            Status.Value = device.Status.Status;
            // The helper's text for the status is used as a format string with device.Source as
            // argument {0}. Text without a placeholder passes through unchanged, and unmatched
            // braces in it would make string.Format throw.
            StatusText.Value = string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(device.Status.Status), device.Source);
            // Prefers the device's own message. When that message is null, empty or only
            // whitespace (say "  "), it falls back to the same formatted text as StatusText.
            StatusMessage.Value = string.IsNullOrWhiteSpace(device.Status.StatusMessage) ? string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(device.Status.Status), device.Source) : device.Status.StatusMessage;            
        }

        public long Index { get; set; }
        public string Id { get; set; }
        public System.Version IpAddressVersion { get; private set; }

        public NotifyObject<string> HostName { get; set; }
        public NotifyObject<string> IpAddress { get; private set; }
        public NotifyObject<string> OperatingSystemName { get; set; }
        public NotifyObject<string> StatusText { get; set; }
        public NotifyObject<string> StatusMessage { get; set; }

        public NotifyObject<RapidDiscoveryScanStatus> Status { get; set; }

        public NotifyObject<bool> Selected { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class ServerDataHeader
    {
        public string NameText { get; set; }
        public string IpAddressText { get; set; }
        public string OsText { get; set; }
        public string StatusText { get; set; }
    }

    /// <summary>
    /// Acknowledgement step: the constructor creates the checkbox state and both buttons, and the
    /// caller supplies the texts and the button commands.
    /// </summary>
    public class RapidDiscoveryWarningViewModel
    {
        public RapidDiscoveryWarningViewModel()
        {
            AcceptWarningSelected = new NotifyObject<bool>();
            CancelButton = new ButtonObject();
            NextButton = new ButtonObject();
        }

        public string CautionText { get; set; }
        public string CredentialGroupsText { get; set; }
        public string PortScanningText { get; set; }
        public string OutroParagraph { get; set; }

        public string AcceptWarningCheckboxText { get; set; }
        public NotifyObject<bool> AcceptWarningSelected { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject NextButton { get; set; }
    }
}
