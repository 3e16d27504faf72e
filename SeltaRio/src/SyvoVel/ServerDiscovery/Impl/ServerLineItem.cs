/*
 * Plain name and operating system pair shown for one discovered server.
 */
namespace SeltaRio.SyvoVel.ServerDiscovery.Impl
{
    public class ServerLineItem
    {
        public string Name { get; set; }
        public string OperatingSystem { get; set; }
    }
}
