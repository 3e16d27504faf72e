/*
 * Data record that pairs a server with its CPU, free memory, page fault and saturated core
 * readings.
 */
namespace DotNetPLog
{
    public class ServerPerformance
    {
        public Server Server { get; set; }
        public double Cpu { get; set; }
        public double FreePhysicalMemoryKB { get; set; }
        public uint PageFaultsPerSec { get; set; }
        public uint SaturatedCores { get; set; }
    }
}
