/*
 * Holds one discovered server's host name, operating system and GPU count for display.
 */
namespace SeltaRio.GenAI.ServerDiscovery
{
	public class GpuServerViewModel
	{
		public string HostName { get; set; }
        public string OperatingSystem { get; set; }
        public int GpuCount { get; set; }
	}
}
