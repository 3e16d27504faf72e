/*
 * Holds one device's data for a row of the SSL warning grid and tells bound views when that data
 * changes. Every property except Id and IpAddress stores its value in a backing field and raises
 * PropertyChanged through OnPropertyChanged, but only when the new value differs. Id and IpAddress
 * are plain auto-properties that raise nothing, so a change to them after binding does not refresh
 * the grid. The warning view model subscribes to each row and reacts only to IsSelected changes,
 * recounting its selection flags.
 */
namespace SeltaRio.Controls.Modals.RapidDiscovery.InsecureSslWarningModal
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using GartaTro.RapidDiscovery.Orchestrator.Common;

    /// <summary>
    /// Represents a single device row in the insecure SSL warning modal DataGrid.
    /// </summary>
    public class InsecureSslWarningDeviceRow : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts false; the view model also sets it to false explicitly when it creates a row.
        /// </summary>
        private bool _isSelected;
        private string _sslCertificateStatus;
        private string _sslVerificationIcon;
        private string _sslVerificationMessage;
        private string _statusText;
        private string _statusMessage;
        /// <summary>
        /// Holds the enum's default value until Status is first assigned.
        /// </summary>
        private RapidDiscoveryScanStatus _status;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the device ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the IP address of the device.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device is selected.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The equality check keeps repeated assignments of the same value from raising
                // events, so select-all loops notify only the rows that actually flip.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.OnPropertyChanged(nameof(this.IsSelected));
                }
            }
        }

        /// <summary>
        /// Gets or sets the SSL certificate status text.
        /// </summary>
        public string SslCertificateStatus
        {
            get => _sslCertificateStatus;
            set
            {
                // The != operator compares strings by value, so assigning an equal string held in
                // a different instance raises nothing.
                if (_sslCertificateStatus != value)
                {
                    _sslCertificateStatus = value;
                    this.OnPropertyChanged(nameof(this.SslCertificateStatus));
                }
            }
        }

        /// <summary>
        /// Gets or sets the SSL verification icon name.
        /// </summary>
        public string SslVerificationIcon
        {
            get => _sslVerificationIcon;
            set
            {
                if (_sslVerificationIcon != value)
                {
                    _sslVerificationIcon = value;
                    this.OnPropertyChanged(nameof(this.SslVerificationIcon));
                }
            }
        }

        /// <summary>
        /// Gets or sets the SSL verification message for tooltip.
        /// </summary>
        public string SslVerificationMessage
        {
            get => _sslVerificationMessage;
            set
            {
                if (_sslVerificationMessage != value)
                {
                    _sslVerificationMessage = value;
                    this.OnPropertyChanged(nameof(this.SslVerificationMessage));
                }
            }
        }

        /// <summary>
        /// Gets or sets the status text for display.
        /// </summary>
        public string StatusText
        {
            get => _statusText;
            set
            {
                if (_statusText != value)
                {
                    _statusText = value;
                    this.OnPropertyChanged(nameof(this.StatusText));
                }
            }
        }

        /// <summary>
        /// Gets or sets the status message providing detailed information about the device status.
        /// </summary>
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                if (_statusMessage != value)
                {
                    _statusMessage = value;
                    this.OnPropertyChanged(nameof(this.StatusMessage));
                }
            }
        }

        /// <summary>
        /// Gets or sets the device status.
        /// </summary>
        public RapidDiscoveryScanStatus Status
        {
            get => _status;
            set
            {
                // Enum values compare directly, so assigning the current status raises no event.
                if (_status != value)
                {
                    _status = value;
                    this.OnPropertyChanged(nameof(this.Status));
                }
            }
        }
        /// <summary>
        /// Called when a property value changes.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached. Because the method is protected
            // virtual, a derived row type can override it to act on every notification.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
