/*
 * Holds the full network interface record and a lighter configuration variant. NetworkInterface
 * lists IpConfiguration entries and points back to its VM through an IdPointer.
 * NetworkInterfaceConfiguration lists IPConfiguration entries that carry only the subnet and
 * pools.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
	public class NetworkInterface
	{
		public string Id { get; set; }
		public string Name { get; set; }
		
		[JsonProperty(PropertyName = "properties.primary")]
		public bool? Primary { get; set; }
		
		[JsonProperty(PropertyName = "properties.ipConfigurations")]
		public IList<IpConfiguration> IpConfiguration { get; set; }
		
		[JsonProperty(PropertyName = "properties.virtualMachine")]
		public IdPointer VirtualMachine { get; set; }
	}
	
	public class NetworkInterfaceConfiguration
	{
		[JsonProperty(PropertyName = "properties.ipConfigurations")]
		public IList<IPConfiguration> IpConfigurations { get; set; }
	}
	
}
