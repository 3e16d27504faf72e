/*
 * Holds gather timing: a duration, and a frequency defaulting to 120 seconds.
 */
namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppGatherOptions
    {
        public uint DurationInSeconds { get; set; }
        public uint FrequencyInSeconds { get; set; } = 120;
    }
}
