/*
 * Load balancer back-end pool; IdPointer entries in IP configurations can refer to its Id.
 */
namespace GartaTro.Azure.Common.Models
{
	public class BackendAddressPool
	{
		public string Id { get; set; }
		
		public string Name { get; set; }
	}
}
