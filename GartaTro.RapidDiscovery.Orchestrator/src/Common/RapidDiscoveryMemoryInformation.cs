/*
 * Memory figures for one device; only the total may be unknown, shown as null.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public class RapidDiscoveryMemoryInformation
    {
        public ulong? TotalMemory { get; set; }
        public ulong FreeMemory { get; set; }
        public ulong AvailableMemory { get; set; }
    }
}
