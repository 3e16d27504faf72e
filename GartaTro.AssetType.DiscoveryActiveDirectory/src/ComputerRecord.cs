/*
 * Holds one discovered computer as settable properties: network facts such as address, ping result
 * and vendor, Active Directory object attributes, and an error flag with its text. The adaptor
 * serializes lists of these into its Inventory.json manifest entry.
 */
using System;

namespace GartaTro.AssetType.DiscoveryActiveDirectory
{
    public class ComputerRecord
    {
        public string IpAddress { get; set; }
        public string PhysicalAddress { get; set; }
        public bool PingSucceeded { get; set; }
        public string Vendor { get; set; }
        public string ComputerName { get; set; }
        // below are AD machine object attribute values
        public string OperatingSystem { get; set; }
        public string DistinguishedName { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string DnsHostname { get; set; }
        public string Description { get; set; }
        public string OperatingSystemServicePack { get; set; }
        public string DisplayName { get; set; }
        public string AdsPath { get; set; } 
        /// <summary>
        /// Nothing here keeps HasError and Error in step; each is set on its own.
        /// </summary>
        public bool HasError { get; set; }
        public string Error { get; set; }
    }
}
