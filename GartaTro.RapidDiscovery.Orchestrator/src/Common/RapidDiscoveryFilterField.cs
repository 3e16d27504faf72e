/*
 * Names the device properties that a filter condition can test.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public enum RapidDiscoveryFilterField
    {
        IpAddress,
        HostName,
        Status,
        OperatingSystem,
    }
}
