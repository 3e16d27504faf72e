/*
 * Holds the bindable state of a server-selection screen and turns discovered device records into
 * display rows. RapidDiscoveryServerSelectViewModel gathers busy flags, progress, sort state,
 * filter state, selection counts and the buttons the screen binds to. Its computed IsInAction and
 * ShowProgress are derived from those busy flags. DeviceDisplay copies one RapidDiscoveryDevice
 * into change-notifying fields and can be refreshed in place with newer data for the same device,
 * mapping certificate and scan status to display text and an icon. ServerDataHeader carries the
 * column captions.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums.RapidDiscovery;
using GartaTro.RapidDiscovery.Orchestrator.Common;

namespace SeltaRio.Models.ViewModels.Collectors.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryServerSelectViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Backing field for IsLoadingAdScan, which is a plain bool rather than a NotifyObject, so
        /// its setter has to raise IsInAction itself.
        /// </summary>
        private bool _isLoadingAdScan;

        /// <summary>
        /// Only the busy flags, progress, sorting, filter count and cancel state are created here.
        /// ServersList, ServersExist, Header, FilterViewModel, the selection flags, TotalTargets
        /// and most buttons stay null until the owner assigns them, so code that reads them must
        /// run after that setup.
        /// </summary>
        public RapidDiscoveryServerSelectViewModel()
        {
            // Each flag that feeds a computed property receives this instance and the names of
            // those properties. IsScanning and IsImporting name both IsInAction and ShowProgress
            // because both getters read them, while IsProcessing and IsRemoving name only
            // IsInAction.
            IsProcessing = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, nameof(IsInAction));
            IsScanning = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, nameof(ShowProgress), nameof(IsInAction));
            IsRemoving = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, nameof(IsInAction));
            IsImporting = new NotifyObject<bool, RapidDiscoveryServerSelectViewModel>(this, nameof(ShowProgress), nameof(IsInAction));
            Progress = new NotifyObject<double>();
            CancelScan = new ButtonObject();
            ScanningText = new NotifyObject<string>();
            ShowFilterOptions = new NotifyObject<bool>();
            SortDirection = new NotifyObject<SortDirection>();
            SortColumn = new NotifyObject<SortColumn>();
            SortHostName = new ButtonObject();
            SortIpAddress = new ButtonObject();
            SortOs = new ButtonObject();
            SortSslCertificate = new ButtonObject();
            SortStatus = new ButtonObject();
            FilterCount = new NotifyObject<int>();
        }

        public string NoServersText { get; set; }

        public string NoFilterResultsParagraphOneText { get; set; }

        public string NoFilterResultsParagraphTwoText { get; set; }

        public string OsFootNote { get; set; }

        public NotifyObject<Utility.Enums.RapidDiscovery.SortDirection> SortDirection { get; set; }

        public NotifyObject<Utility.Enums.RapidDiscovery.SortColumn> SortColumn { get; set; }

        public ButtonObject SortHostName { get; set; }

        public ButtonObject SortIpAddress { get; set; }

        public ButtonObject SortOs { get; set; }

        public ButtonObject SortSslCertificate { get; set; }

        public ButtonObject SortStatus { get; set; }

        /// <summary>
        /// True while any of the five activities runs, such as a scan or an Active Directory load;
        /// the screen counts as idle only when all five are false.
        /// </summary>
        public bool IsInAction
        {
            get { return IsProcessing.Value || IsScanning.Value || IsRemoving.Value || IsImporting.Value || IsLoadingAdScan; }
        }

        /// <summary>
        /// Only scanning and importing report numeric progress, so processing, removing and Active
        /// Directory loading leave this false even while IsInAction is true.
        /// </summary>
        public bool ShowProgress
        {
            get { return IsImporting.Value || IsScanning.Value; }
        }

        public NotifyObject<bool> IsProcessing { get; set; }

        public NotifyObject<bool, RapidDiscoveryServerSelectViewModel> IsScanning { get; set; }

        public NotifyObject<bool> IsRemoving { get; set; }

        public NotifyObject<bool, RapidDiscoveryServerSelectViewModel> IsImporting { get; set; }

        public bool IsLoadingAdScan
        {
            get => _isLoadingAdScan;
            set
            {
                // The value is stored before IsInAction is raised, so a listener that reads
                // IsInAction sees the new value. ShowProgress is not raised because it does not
                // read this flag.
                _isLoadingAdScan = value;
                NotifyPropertyChanged(nameof(IsInAction));
            }
        }

        public bool ScanCancelling { get; set; }

        public NotifyObject<double> Progress { get; set; }

        public ButtonObject CancelScan { get; set; }

        public NotifyObject<string> ScanningText { get; set; }

        public CancellationTokenSource ProgressCancelToken { get; set; }

        public ServerDataHeader Header { get; set; }

        public NotifyObject<ObservableCollection<DeviceDisplay>> ServersList { get; set; }

        public NotifyObject<bool> ServersExist { get; set; }

        public ButtonObject IpRangeScanButton { get; set; }

        public ButtonObject SearchActiveDirectoryButton { get; set; }

        public ButtonObject ImportConfigurationButton { get; set; }

        public ButtonObject CredentialManagerButton { get; set; }

        public ButtonObject FilterButton { get; set; }

        public NotifyObject<bool> ShowFilterOptions { get; set; }

        public RapidDiscoveryFilterViewModel FilterViewModel { get; set; }

        public NotifyObject<int> FilterCount { get; set; }

        public ButtonObject SelectAllButton { get; set; }

        public ButtonObject RemoveSelectedButton { get; set; }

        public ButtonObject WmiScanButton { get; set; }

        public ButtonObject SshScanButton { get; set; }

        public ButtonObject vCenterScanButton { get; set; }

        public ButtonObject BackButton { get; set; }

        public ButtonObject SaveConfigurationButton { get; set; }

        public ButtonObject GenerateExcelReportButton { get; set; }

        // footer
        public NotifyObject<bool> AllSelected { get; set; }

        public NotifyObject<bool> PartialSelected { get; set; }

        public NotifyObject<bool> NoneSelected { get; set; }

        public NotifyObject<bool> AnySelected { get; set; }

        public string TotalTargetsText { get; set; }

        public NotifyObject<int> TotalTargets { get; set; }

        // Flags
        public bool HideVCenterScanButton { get; set; }

        public bool ShowSslCertificateColumn { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class DeviceDisplay
    {
        /// <summary>
        /// Every NotifyObject is created before UpdateDevice runs, because UpdateDevice only writes
        /// into their Value properties and would hit null fields if the order were reversed. Index
        /// is the caller's row position and Id is set only here, so later refreshes never change
        /// either.
        /// </summary>
        public DeviceDisplay(RapidDiscoveryDevice device, int index)
        {
            Index = index;
            Id = device.Id;
            IpAddressVersion = device.ParsedIpAddress;
            HostName = new NotifyObject<string>();
            IpAddress = new NotifyObject<string>();
            OperatingSystemName = new NotifyObject<string>();
            OperatingSystemCategory = string.Empty;
            SslCertificateStatus = new NotifyObject<string>();
            SslVerificationIcon = new NotifyObject<string>();
            StatusText = new NotifyObject<string>();
            Status = new NotifyObject<RapidDiscoveryScanStatus>();
            StatusMessage = new NotifyObject<string>();
            Selected = new NotifyObject<bool>();

            UpdateDevice(device);
        }

        /// <summary>
        /// Refreshes an existing row from newer data for the same device, keeping the same
        /// NotifyObject instances and changing only their values.
        /// </summary>
        public void UpdateDevice(RapidDiscoveryDevice device)
        {
            HostName.Value = device.HostName;
            IpAddress.Value = device.IpAddress;
            IpAddressVersion = device.ParsedIpAddress;
            OperatingSystemName.Value = device.OperatingSystemName;
            OperatingSystemCategory = device.OperatingSystemCategory;
            
            // Only set SSL status for vCenter devices, otherwise show "Not applicable"
            if (device.OperatingSystemCategory?.Contains("vCenter") == true)
            {
                // The category test is a case-sensitive substring match, and a null category takes
                // the not-applicable branch. For example, status "Valid" maps to Passed, so the
                // text stays "Valid" and the Passed icon name is shown. "Invalid" swaps in the
                // longer wording together with its icon. Any other value, including null, maps to
                // Initial, which keeps the raw text and clears the icon.
                var sslState = MapSslCertificateStatus(device.SslCertificateStatus);
                SslCertificateStatus.Value = sslState == Utility.Enums.SslVerificationState.Invalid 
                    ? "Invalid, expired, or untrusted" 
                    : device.SslCertificateStatus;
                // Show icon for valid and invalid SSL certificates
                SslVerificationIcon.Value = sslState != Utility.Enums.SslVerificationState.Initial 
                    ? sslState.GetIconName() 
                    : string.Empty;
            }
            else
            {
                SslCertificateStatus.Value = "Not applicable";
                SslVerificationIcon.Value = string.Empty;
            }
            
            Status.Value = device.Status.Status;
            // GetStatusText supplies a format string whose placeholder, if it has one, receives
            // device.Source. StatusMessage falls back to the same formatted text when the device's
            // own message is null, empty or whitespace, so the two fields match unless a message
            // was given.
            StatusText.Value = string.Format(device.Status.Status.GetStatusText(), device.Source);
            StatusMessage.Value = string.IsNullOrWhiteSpace(device.Status.StatusMessage)
                ? string.Format(device.Status.Status.GetStatusText(), device.Source)
                : device.Status.StatusMessage;
        }

        public long Index { get; set; }

        public string Id { get; set; }

        public Version IpAddressVersion { get; private set; }

        public NotifyObject<string> HostName { get; set; }

        public NotifyObject<string> IpAddress { get; private set; }

        public NotifyObject<string> OperatingSystemName { get; set; }

        public string OperatingSystemCategory { get; set; }

        public NotifyObject<string> SslCertificateStatus { get; set; }

        public NotifyObject<string> SslVerificationIcon { get; set; }

        public NotifyObject<string> StatusText { get; set; }

        public NotifyObject<string> StatusMessage { get; set; }

        public NotifyObject<RapidDiscoveryScanStatus> Status { get; set; }

        public NotifyObject<bool> Selected { get; set; }

        /// <summary>
        /// Only the exact, case-sensitive strings "Valid" and "Invalid" are recognised. Anything
        /// else, such as "valid" or null, becomes Initial, which UpdateDevice shows without an
        /// icon.
        /// </summary>
        private static Utility.Enums.SslVerificationState MapSslCertificateStatus(string status)
        {
            return status switch
            {
                "Valid" => Utility.Enums.SslVerificationState.Passed,
                "Invalid" => Utility.Enums.SslVerificationState.Invalid,
                _ => Utility.Enums.SslVerificationState.Initial
            };
        }
    }

    /// <summary>
    /// Column captions for the server list, one plain string per displayed column, with no change
    /// notification.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ServerDataHeader
    {
        public string NameText { get; set; }

        public string IpAddressText { get; set; }

        public string OsText { get; set; }

        public string SslCertificateText { get; set; }

        public string StatusText { get; set; }
    }
}
