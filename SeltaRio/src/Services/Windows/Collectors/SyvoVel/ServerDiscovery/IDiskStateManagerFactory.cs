/*
 * Supplies the disk state manager service through a single factory method.
 */
namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public interface IDiskStateManagerFactory
    {
        IDiskStateManagerService GetDiskStateManagerService();

    }
}
