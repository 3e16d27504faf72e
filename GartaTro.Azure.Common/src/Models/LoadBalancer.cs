/*
 * Maps a load balancer. Frontends reuse IpConfiguration, so a public frontend exposes its address
 * through PublicIpAddress, and the pools list BackendAddressPool records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
	public class LoadBalancer
	{
		public string Id { get; set; }
		public string Name  { get; set; }
		public string Location  { get; set; }
		public SKU Sku { get; set; }
		
		[JsonProperty(PropertyName = "properties.frontendIPConfigurations")]
		public IList<IpConfiguration> FrontendIpConfigurations { get; set; }
		
		[JsonProperty(PropertyName = "properties.backendAddressPools")]
		public IList<BackendAddressPool> BackendAddressPools { get; set; }
	}
}
