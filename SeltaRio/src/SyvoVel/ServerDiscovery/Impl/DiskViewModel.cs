/*
 * Turns a disk and the server holding it into flat line items for display, keeping only the disk's
 * name and capacity and the server's name.
 */
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.SyvoVel.ServerDiscovery.Impl
{
    public class DiskViewModel
    {
        /// <summary>
        /// The string and number are copied at construction, so later changes to the disk or server
        /// do not show here.
        /// </summary>
        public DiskViewModel(Disk disk, Server server)
        {
            Disk = new DiskLineItem()
            {
                CapacityBytes = disk.CapacityBytes,
                Name = disk.Name,
                Server = new ServerLineItem()
                {
                    Name = server.Name
                }
            };
        }

        public DiskLineItem Disk { get; set; }
    }

    public class DiskLineItem
    {
        public string Name { get; set; }
        public long CapacityBytes { get; set; }
        public ServerLineItem Server { get; set; }
    }
}
