/*
 * Server kinds, visible only inside this assembly.
 */
namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    internal enum ServerType
    {
        HYPERVSIOR,
        PHYSICAL,
        VIRTUAL,
    }
}
