/*
 * VM network shapes: NetworkProfile lists full interfaces, while NetworkProfileConfiguration lists
 * interface configurations.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
	public class NetworkProfile
	{
		public IList<NetworkInterface> NetworkInterfaces { get; set; }
	}
	
	public class NetworkProfileConfiguration
	{
		public IList<NetworkInterfaceConfiguration> NetworkInterfaceConfigurations { get; set; }
	}
}
