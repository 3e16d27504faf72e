/*
 * Maps a scale set with its model profile; VirtualMachines has no JsonProperty, so it binds from a
 * key named VirtualMachines and stays null if that key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
	public class AzureVirtualMachineScaleSet
	{
		public string Name { get; set; }
		public string Id { get; set; }
		public SKU Sku { get; set; }

		[JsonProperty(PropertyName = "properties.uniqueId")]
		public string UniqueId { get; set; }
		
		[JsonProperty(PropertyName = "properties.virtualMachineProfile")]
		public VirtualMachineProfile VirtualMachineProfile { get; set; }
		
		public string Location { get; set; }

		public IList<AzureVirtualMachine> VirtualMachines { get; set; }
	}
}
