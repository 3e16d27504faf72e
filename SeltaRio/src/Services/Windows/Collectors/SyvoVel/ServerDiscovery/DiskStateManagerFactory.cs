/*
 * Hands out a new DiskStateManagerService per call, each starting with no remembered server ids.
 */
namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public class DiskStateManagerFactory : IDiskStateManagerFactory
    {
        public IDiskStateManagerService GetDiskStateManagerService()
        {
            return new DiskStateManagerService();
        }
    }
}
