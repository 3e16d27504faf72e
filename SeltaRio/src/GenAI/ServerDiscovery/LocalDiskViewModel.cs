/*
 * Holds one discovered disk's name and capacity in bytes, plus its server's host name.
 */
namespace SeltaRio.GenAI.ServerDiscovery
{
	public class LocalDiskViewModel
	{
		public string ServerName { get; set; }
		public string Name { get; set; }
		public long CapacityBytes { get; set; }
	}
}
