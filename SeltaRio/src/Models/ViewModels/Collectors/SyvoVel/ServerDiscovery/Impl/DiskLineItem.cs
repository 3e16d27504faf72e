/*
 * Plain data holder for one disk: its name, size in bytes and the server entry it belongs to.
 */
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery.Impl
{
    public class DiskLineItem
    {
        public string Name { get; set; }
        public long CapacityBytes { get; set; }
        public ServerLineItem Server { get; set; }
    }
}
