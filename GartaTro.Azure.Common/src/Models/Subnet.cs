/*
 * Subnet reference by Id and Name, nested in IP configurations and virtual networks.
 */
namespace GartaTro.Azure.Common.Models
{
	public class Subnet
	{
		public string Id { get; set; }
		public string Name { get; set; }
		
	}
}
