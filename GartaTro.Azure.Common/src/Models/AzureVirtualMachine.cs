/*
 * Maps one virtual machine, with the network, instance view, hardware, storage and
 * availability-set data each held in its own type. The same class also fills
 * AzureVirtualMachineScaleSet.VirtualMachines.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class AzureVirtualMachine
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public SKU Sku { get; set; }
        
        /// <summary>
        /// Newtonsoft matches a dotted name as one literal key, not as a path into a nested
        /// properties object.
        /// </summary>
        [JsonProperty(PropertyName = "properties.vmId")]
        public string VmId { get; set; }
        
        public string Location { get; set; }
        
        [JsonProperty(PropertyName = "properties.networkProfile")]
        public NetworkProfile NetworkProfile { get; set; }
        
        [JsonProperty(PropertyName = "properties.instanceView")]
        public InstanceView InstanceView { get; set; }
        
        [JsonProperty(PropertyName = "properties.hardwareProfile")]
        public HardwareProfile HardwareProfile { get; set; }
        
        [JsonProperty(PropertyName = "properties.storageProfile")]
        public StorageProfile StorageProfile { get; set; }
        
        [JsonProperty(PropertyName = "properties.availabilitySet")]
        public AvailabiltySet AvailabiltySet { get; set; }
        
        /// <summary>
        /// Non-nullable and without JsonProperty, so it stays 0 when the input has no InstanceId
        /// key.
        /// </summary>
        public int InstanceId { get; set; }
        
        [JsonProperty(PropertyName = "properties.networkProfileConfiguration")]
        public NetworkProfileConfiguration NetworkProfileConfiguration { get; set; }
    }
}
