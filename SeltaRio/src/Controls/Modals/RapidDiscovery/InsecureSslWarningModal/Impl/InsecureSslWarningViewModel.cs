/*
 * Backs the insecure SSL warning dialog. It turns each discovered device into a grid row, keeps
 * three mutually exclusive selection flags (all, partial, none) in step with the rows' IsSelected
 * values, and raises events when the user cancels or continues. The constructor runs Initialize
 * first, because that creates the Devices collection and the commands; it then subscribes to each
 * row before adding it and finally computes the flags once. Row changes flow back through
 * OnDeviceRowPropertyChanged into UpdateSelectionState, and Dispose detaches all of these links.
 */
namespace SeltaRio.Controls.Modals.RapidDiscovery.InsecureSslWarningModal.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using SeltaRio.Models.Commands;
    using SeltaRio.Utility;
    using SeltaRio.Utility.Enums;
    using GartaTro.RapidDiscovery.Orchestrator.Common;

    /// <summary>
    /// View model for the Insecure SSL Warning modal dialog.
    /// </summary>
    public sealed class InsecureSslWarningViewModel : IInsecureSslWarningViewModel
    {
        private string _title;
        private string _message;
        private bool _allSelected;
        private bool _partialSelected;
        private bool _noneSelected;

        /// <summary>
        /// Initializes a new instance with the specified devices.
        /// </summary>
        /// <param name="devices">Devices that required SSL certificate acknowledgment.</param>
        public InsecureSslWarningViewModel(List<RapidDiscoveryDevice> devices)
        {
            // A null list is rejected; an empty list is accepted and leaves the grid empty with
            // NoneSelected true.
            if (devices == null)
            {
                throw new ArgumentNullException(nameof(devices));
            }

            this.Initialize();
            foreach (var device in devices)
            {
                var deviceRow = this.CreateDeviceRow(device);
                // Subscribing before the row is added means that any later checkbox toggle on the
                // row re-runs UpdateSelectionState.
                deviceRow.PropertyChanged += this.OnDeviceRowPropertyChanged;
                this.Devices.Add(deviceRow);
            }
            // Every row starts unselected, so this leaves NoneSelected true; for example, 3
            // devices give 0 of 3 selected.
            this.UpdateSelectionState();
        }
        
        /// <summary>
        /// Occurs when the Continue button is clicked.
        /// </summary>
        public event EventHandler YesClicked;

        /// <summary>
        /// Occurs when the No button is clicked.
        /// </summary>
        public event EventHandler NoClicked;

        /// <summary>
        /// Occurs when the Cancel button is clicked.
        /// </summary>
        public event EventHandler CancelClicked;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Gets or sets the dialog title.
        /// </summary>
        public string Title
        {
            get => this._title;
            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    this.OnPropertyChanged(nameof(this.Title));
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog message explaining why the warning is shown.
        /// </summary>
        public string Message
        {
            get => this._message;
            set
            {
                if (this._message != value)
                {
                    this._message = value;
                    this.OnPropertyChanged(nameof(this.Message));
                }
            }
        }

        /// <summary>
        /// Gets or sets the devices displayed in the grid.
        /// </summary>
        public ObservableCollection<InsecureSslWarningDeviceRow> Devices { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all devices are selected.
        /// </summary>
        public bool AllSelected
        {
            get => this._allSelected;
            set
            {
                if (this._allSelected != value)
                {
                    this._allSelected = value;
                    this.OnPropertyChanged(nameof(this.AllSelected));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether some (but not all) devices are selected.
        /// </summary>
        public bool PartialSelected
        {
            get => this._partialSelected;
            set
            {
                if (this._partialSelected != value)
                {
                    this._partialSelected = value;
                    this.OnPropertyChanged(nameof(this.PartialSelected));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether no devices are selected.
        /// </summary>
        public bool NoneSelected
        {
            get => this._noneSelected;
            set
            {
                if (this._noneSelected != value)
                {
                    this._noneSelected = value;
                    this.OnPropertyChanged(nameof(this.NoneSelected));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Cancel command.
        /// </summary>
        public ICommand Cancel { get; set; }

        /// <summary>
        /// Gets or sets the Continue command.
        /// </summary>
        public ICommand Continue { get; set; }

        /// <summary>
        /// Gets or sets the ToggleSelectAll command.
        /// </summary>
        public ICommand ToggleSelectAll { get; set; }

        /// <summary>
        /// Gets a value indicating whether the user explicitly clicked the Continue button before closing.
        /// </summary>
        public bool UserConfirmed { get; set; }

        /// <inheritdoc />
        public void Dispose()
        {
            // Setting the events to null drops every subscriber, including the window's handlers,
            // so nothing receives them after disposal.
            this.YesClicked = null;
            this.NoClicked = null;
            this.CancelClicked = null;
            this.PropertyChanged = null;

            // Rows are unhooked one by one because each row's PropertyChanged handler holds a
            // reference back to this view model.
            foreach (var device in this.Devices)
            {
                device.PropertyChanged -= this.OnDeviceRowPropertyChanged;
            }
        }

        /// <summary>
        /// Initializes the view model commands and default values.
        /// </summary>
        private void Initialize()
        {
            this.Title = "Insecure SSL Connection";
            this.Message =
                "The following servers have an invalid, expired or untrusted SSL certificate. Select the servers to continue.";
            // Devices must exist before the constructor adds rows, which is why Initialize runs
            // first.
            this.Devices = new ObservableCollection<InsecureSslWarningDeviceRow>();
            this.AllSelected = false;
            this.PartialSelected = false;
            this.NoneSelected = true; // Default to none selected
            this.UserConfirmed = false;

            // Each command ignores its parameter. Cancel and Continue only set UserConfirmed and
            // raise their event, leaving the closing of the window to whoever listens.
            this.Cancel = new RelayCommand(execute => this.OnCancel());
            this.Continue = new RelayCommand(execute => this.OnContinue());
            this.ToggleSelectAll = new RelayCommand(execute => this.OnToggleSelectAll());
        }

        /// <summary>
        /// Handles property changes on individual device rows.
        /// </summary>
        private void OnDeviceRowPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only IsSelected affects the flags, so changes to other row properties are ignored.
            if (eventArgs.PropertyName == nameof(InsecureSslWarningDeviceRow.IsSelected))
            {
                this.UpdateSelectionState();
            }
        }

        /// <summary>
        /// Updates the AllSelected, PartialSelected, and NoneSelected properties based on current device selection.
        /// </summary>
        private void UpdateSelectionState()
        {
            var selectedCount = this.Devices.Count(device => device.IsSelected);
            var totalCount = this.Devices.Count;

            // Zero is tested first, so an empty list (0 of 0) counts as none selected rather than
            // all selected.
            if (selectedCount == 0)
            {
                // Nothing selected
                this.AllSelected = false;
                this.PartialSelected = false;
                this.NoneSelected = true;
            }
            else if (selectedCount == totalCount)
            {
                // All selected
                this.AllSelected = true;
                this.PartialSelected = false;
                this.NoneSelected = false;
            }
            else
            {
                // Some selected
                this.AllSelected = false;
                // For example, 2 of 5 selected reaches this branch, which sets PartialSelected
                // true and the other two flags false.
                this.PartialSelected = true;
                this.NoneSelected = false;
            }
        }

        private void OnToggleSelectAll()
        {
            // The toggle depends only on AllSelected: from none or partial it selects every row,
            // and from all it clears every row. For example, 2 of 5 selected gives selectAll true,
            // so all 5 become selected.
            var selectAll = !this.AllSelected;

            foreach (var device in this.Devices)
            {
                // Each real change raises the row's PropertyChanged, so UpdateSelectionState also
                // runs once for every row that flips.
                device.IsSelected = selectAll;
            }
            
            // This final call covers the case where no row changes, such as an empty list, and
            // leaves the flags matching the end state.
            this.UpdateSelectionState();
        }

        private void OnCancel()
        {
            // Clearing UserConfirmed first means the window's Closing check still treats the
            // dialog as not confirmed.
            this.UserConfirmed = false;
            this.CancelClicked?.Invoke(this, EventArgs.Empty);
        }

        private void OnContinue()
        {
            // UserConfirmed is set before YesClicked is raised, so when the window closes in
            // response, its Closing check does not run Cancel.
            this.UserConfirmed = true;
            this.YesClicked?.Invoke(this, EventArgs.Empty);
        }

        private InsecureSslWarningDeviceRow CreateDeviceRow(RapidDiscoveryDevice device)
        {
            // The address falls back from IpAddress to HostName and then to the literal Unknown.
            // The helper's status text is used as a format string filled with device.Source.
            // StatusMessage takes the device's own message unless that message is null, empty or
            // whitespace, in which case it repeats the formatted text.
            var row = new InsecureSslWarningDeviceRow
            {
                Id = device.Id,
                IpAddress = device.IpAddress ?? device.HostName ?? "Unknown",
                Status = device.Status.Status,
                StatusText = string.Format(
                    RapidDiscoveryScanStatusHelper.GetStatusText(device.Status.Status),
                    device.Source),
                StatusMessage = string.IsNullOrWhiteSpace(device.Status.StatusMessage)
                    ? string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(device.Status.Status),
                        device.Source)
                    : device.Status.StatusMessage,
                IsSelected = false // Start with no selection
            };

            // Map SSL certificate status text
            var sslState = MapSslCertificateStatus(device.SslCertificateStatus);
            // Only the Invalid state replaces the text with a readable phrase; Valid and any other
            // value, including null, show the raw status string.
            row.SslCertificateStatus = sslState == SslVerificationState.Invalid ? "Invalid, expired, or untrusted" : device.SslCertificateStatus;
            // The Initial state, reached for null or unrecognised status strings, gets no icon;
            // the other states take their name from GetIconName.
            row.SslVerificationIcon = sslState == SslVerificationState.Initial
                ? string.Empty
                : sslState.GetIconName();
            // The tooltip reuses the device's status message as it is, with no fallback, so it may
            // be null or empty.
            row.SslVerificationMessage = device.Status.StatusMessage;
            return row;
        }

        /// <summary>
        /// Maps the SSL certificate status string from device data to SSL verification state.
        /// </summary>
        /// <param name="status">The SSL certificate status string (e.g., "Valid", "Invalid", or null).</param>
        /// <returns>The corresponding SSL verification state.</returns>
        private static SslVerificationState MapSslCertificateStatus(string status)
        {
            // Matching is exact and case-sensitive, so values such as valid or null map to
            // Initial.
            return status switch
            {
                "Valid" => SslVerificationState.Passed,
                "Invalid" => SslVerificationState.Invalid,
                _ => SslVerificationState.Initial
            };
        }

        /// <summary>
        /// Called when a property value changes.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Called without an argument, CallerMemberName supplies the calling member's name; the
            // setters here pass nameof explicitly anyway.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
