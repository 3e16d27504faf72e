/*
 * Sets how long gathering runs and how often it samples, every 120 seconds by default.
 */
namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppGatherOptions
    {
        public uint DurationInSeconds { get; set; }
        public uint FrequencyInSeconds { get; set; } = 120;
    }
}
