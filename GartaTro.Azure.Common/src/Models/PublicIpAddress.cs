/*
 * Public IP record; Id matches the reference held in IpConfiguration, and Address holds the IP.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
	public class PublicIpAddress
	{
		public string Id { get; set; }
		
		[JsonProperty(PropertyName = "properties.ipAddress")]
		public string Address { get; set; }
	}
}
