/*
 * Holds one discovered device: its address, identity, hardware, OS, directory and inventory data,
 * plus its scan status. Equality uses the IP address as the key when both sides have one and falls
 * back to the host name; GetHashCode follows the same choice. Merge folds another record of the
 * same device into this one: non-empty incoming values and equal or higher statuses win.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Common.Legacy
{
    public class RapidDiscoveryDevice : IEquatable<RapidDiscoveryDevice>
    {
        private string _ipAddress;

        /// <summary>
        /// Every new instance gets a fresh GUID Id, the current UTC time and a new status object,
        /// so Status is not null unless it is reassigned.
        /// </summary>
        public RapidDiscoveryDevice()
        {
            Id = Guid.NewGuid().ToString();
            ScanTimeStamp = DateTime.UtcNow;
            Status = new RapidDiscoveryDeviceStatus();
        }

        public string Id { get; }

        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                _ipAddress = value;
                if (!string.IsNullOrWhiteSpace(_ipAddress) &&
                    Version.TryParse(_ipAddress, out Version ip))
                {
                    ParsedIpAddress = ip;
                }
            }
        }

        [JsonIgnore]
        public Version ParsedIpAddress { get; private set; }

        public string PhysicalAddress { get; set; }

        public string Source { get; set; }

        public DateTime ScanTimeStamp { get; set; }

        public RapidDiscoveryDeviceStatus Status { get; set; }

        public string CredentialId { get; set; }

        public string HostName { get; set; }

        public string Domain { get; set; }

        public string SerialNumber { get; set; }

        public string Uuid { get; set; }

        public string Vendor { get; set; }

        public string Model { get; set; }

        public string OperatingSystemCategory { get; set; }

        public string OperatingSystemName { get; set; }

        public string ActiveDirectoryName { get; set; }

        public string ActiveDirectoryPath { get; set; }

        public RapidDiscoveryMemoryInformation MemoryInformation { get; set; }

        public RapidDiscoveryCpuInformation CpuInformation { get; set; }

        public JToken InventoryData { get; set; }

        /// <summary>
        /// Whether OS name was inferred from specific telemetry values and not reported by device.
        /// </summary>
        public bool IsOperatingSystemInferred { get; set; }

        public bool? IsVirtualMachine { get; set; }

        public override bool Equals(object obj)
        {
            var ipAddress = obj as RapidDiscoveryDevice;
            return Equals(ipAddress);
        }

        /// <summary>
        /// When both sides carry an IP address, they are compared as an ordinal, case-sensitive
        /// string. Otherwise host names are compared the same way, and a null HostName on this side
        /// never equals anything.
        /// </summary>
        public bool Equals(RapidDiscoveryDevice instance)
        {
            if (!string.IsNullOrEmpty(instance?.IpAddress) &&
                !string.IsNullOrWhiteSpace(IpAddress))
            {
                return IpAddress.Equals(instance.IpAddress);
            }

            return instance != null && HostName?.Equals(instance.HostName) == true;
        }

        /// <summary>
        /// Hashes the IP text when it is present and the host name otherwise, the same key that
        /// Equals prefers.
        /// </summary>
        public override int GetHashCode()
        {
            return !string.IsNullOrWhiteSpace(IpAddress) ?
                IpAddress.GetHashCode() : HostName.GetHashCode();
        }

        public void Merge(
            RapidDiscoveryDevice other)
        {
            IpAddress = string.IsNullOrWhiteSpace(IpAddress) ? other.IpAddress : IpAddress;

            // Status values are compared numerically, and ties go to other. For example, other at
            // Success (65536) beats this at Queued (16), so other's Source and status are both
            // taken.
            Source = other.Status.Status >= Status.Status ?
                other.Source : Source;

            ScanTimeStamp = other.ScanTimeStamp;

            Status = other.Status.Status >= Status.Status ?
                new RapidDiscoveryDeviceStatus(other.Status.Status, other.Status.StatusMessage) :
                Status;

            HostName = !string.IsNullOrWhiteSpace(other.HostName) ? other.HostName : HostName;
            PhysicalAddress = !string.IsNullOrWhiteSpace(other.PhysicalAddress) ?
                other.PhysicalAddress : PhysicalAddress;
            Vendor = !string.IsNullOrWhiteSpace(other.Vendor) ? other.Vendor : Vendor;

            OperatingSystemCategory = !string.IsNullOrWhiteSpace(other.OperatingSystemCategory) ?
                other.OperatingSystemCategory : OperatingSystemCategory;

            // An inferred OS name never overwrites the current one; only a reported one does.
            if (!string.IsNullOrWhiteSpace(other.OperatingSystemName) &&
                other.IsOperatingSystemInferred == false)
            {
                OperatingSystemName = other.OperatingSystemName;
            }

            ActiveDirectoryPath = !string.IsNullOrWhiteSpace(other.ActiveDirectoryPath) ?
                other.ActiveDirectoryPath : ActiveDirectoryPath;

            // These use null-coalescing, not a whitespace check, so an empty CredentialId or any
            // non-null InventoryData from other replaces the current value.
            CredentialId = other.CredentialId ?? CredentialId;

            InventoryData = other.InventoryData ?? InventoryData;
        }
    }
}
