/*
 * Describes one machine found by discovery scans and lets results from several scans be folded
 * into one record. Identity rests on the IP address when both sides have one and on the host name
 * otherwise, so Equals and GetHashCode match devices in sets and dictionaries regardless of their
 * random Id. Merge copies another scan's findings over this one field by field, preferring
 * non-blank values and the higher scan status. AddOrReplaceInventoryDataCollection keeps one entry
 * per scan source.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public class RapidDiscoveryDevice : IEquatable<RapidDiscoveryDevice>
    {
        private string _ipAddress;

        public string Id { get; }
        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                _ipAddress = value;
                if (!string.IsNullOrWhiteSpace(_ipAddress) && Version.TryParse(_ipAddress, out var version))
                {
                    ParsedIpAddress = version;
                }
            }
        }

        /// <summary>
        /// Derived from IpAddress, so it is not serialized; setting IpAddress during
        /// deserialization fills it again.
        /// </summary>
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

        public bool IsOperatingSystemInferred { get; set; }

        public bool? IsVirtualMachine { get; set; }

        /// <summary>
        /// "Valid" or "Invalid" after the https probe of the device; null when it did not answer.
        /// </summary>
        public string SslCertificateStatus { get; set; }

        /// <summary>
        /// What each scan (keyed by its source, e.g. "SSH") last collected from the device.
        /// </summary>
        public Dictionary<string, RapidDiscoveryInventoryDataCollection> InventoryDataCollections { get; } = new Dictionary<string, RapidDiscoveryInventoryDataCollection>();

        /// <summary>
        /// Assigning through the indexer replaces any earlier entry for the same source, so a
        /// rescan leaves only its latest result; keys match case-sensitively.
        /// </summary>
        public void AddOrReplaceInventoryDataCollection(string source, RapidDiscoveryScanStatus scanStatus, object information)
        {
            InventoryDataCollections[source] = new RapidDiscoveryInventoryDataCollection { ScanStatus = scanStatus, Information = information };
        }

        /// <summary>
        /// Each instance gets a fresh GUID, which is why Id plays no part in Equals; the timestamp
        /// and status start at creation time.
        /// </summary>
        public RapidDiscoveryDevice()
        {
            Id = Guid.NewGuid().ToString();
            ScanTimeStamp = DateTime.UtcNow;
            Status = new RapidDiscoveryDeviceStatus();
        }

        public override bool Equals(object obj)
        {
            var otherDevice = obj as RapidDiscoveryDevice;
            return Equals(otherDevice);
        }

        public bool Equals(RapidDiscoveryDevice instance)
        {
            if (!string.IsNullOrEmpty(instance?.IpAddress) && !string.IsNullOrWhiteSpace(IpAddress))
            {
                return IpAddress.Equals(instance.IpAddress);
            }

            return instance != null && (HostName?.Equals(instance.HostName) ?? false);
        }

        /// <summary>
        /// Hashes the value Equals checks first: the IP when present, else the host name.
        /// </summary>
        public override int GetHashCode()
        {
            return !string.IsNullOrWhiteSpace(IpAddress) ? IpAddress.GetHashCode() : HostName.GetHashCode();
        }

        /// <summary>
        /// Status and Source come from other when its status enum value is equal or higher, so ties
        /// favour the incoming scan; the status is copied into a new object stamped now. Strings
        /// are taken only when other's are non-blank, and the operating system name only if it was
        /// not inferred; fields not listed here keep this device's values.
        /// </summary>
        public void Merge(RapidDiscoveryDevice other)
        {
            IpAddress = string.IsNullOrWhiteSpace(IpAddress) ? other.IpAddress : IpAddress;

            Source = other.Status.Status >= Status.Status ? other.Source : Source;
            ScanTimeStamp = other.ScanTimeStamp;

            Status = other.Status.Status >= Status.Status ? new RapidDiscoveryDeviceStatus(other.Status.Status, other.Status.StatusMessage) : Status;

            HostName = !string.IsNullOrWhiteSpace(other.HostName) ? other.HostName : HostName;
            PhysicalAddress = !string.IsNullOrWhiteSpace(other.PhysicalAddress) ? other.PhysicalAddress : PhysicalAddress;
            Vendor = !string.IsNullOrWhiteSpace(other.Vendor) ? other.Vendor : Vendor;
            OperatingSystemCategory = !string.IsNullOrWhiteSpace(other.OperatingSystemCategory) ? other.OperatingSystemCategory : OperatingSystemCategory;
            OperatingSystemName = !string.IsNullOrWhiteSpace(other.OperatingSystemName) && !other.IsOperatingSystemInferred ? other.OperatingSystemName : OperatingSystemName;
            ActiveDirectoryPath = !string.IsNullOrWhiteSpace(other.ActiveDirectoryPath) ? other.ActiveDirectoryPath : ActiveDirectoryPath;

            // These take other's value whenever it is non-null, so an empty string from other
            // still replaces a stored one.
            CredentialId = other.CredentialId ?? CredentialId;
            SslCertificateStatus = other.SslCertificateStatus ?? SslCertificateStatus;
            InventoryData = other.InventoryData ?? InventoryData;
        }
    }
}
