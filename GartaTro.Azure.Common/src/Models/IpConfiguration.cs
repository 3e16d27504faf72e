/*
 * Holds two IP configuration shapes whose names differ only in case. IpConfiguration carries the
 * subnet, private and public address, primary flag and back-end pools, while IPConfiguration
 * carries only the subnet and pools.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class IpConfiguration
    {
        [JsonProperty(PropertyName = "properties.subnet")]
        public Subnet Subnet { get; set; }
        
        [JsonProperty(PropertyName = "properties.privateIPAddress")]
        public string PrivateIp { get; set; }
        
        [JsonProperty(PropertyName = "properties.primary")]
        public bool? Primary { get; set; }
        
        [JsonProperty(PropertyName = "properties.publicIPAddress")]
        public PublicIpAddress PublicIpAddress { get; set; }
        
        [JsonProperty(PropertyName = "properties.loadBalancerBackendAddressPools")]
        public IList<IdPointer> LoadBalancerBackendAddressPools { get; set; }
    }
    
	/// <summary>
	/// Used by NetworkInterfaceConfiguration; C# treats the two names as distinct types, so pick
	/// the one that matches the list's type.
	/// </summary>
	public class IPConfiguration
	{
		[JsonProperty(PropertyName = "properties.subnet")]
		public Subnet Subnet { get; set; }
        
		[JsonProperty(PropertyName = "properties.loadBalancerBackendAddressPools")]
		public IList<IdPointer> LoadBalancerBackendAddressPools { get; set; }
	}
}
