/*
 * Gather options; DurationInSeconds is unsigned and defaults to zero.
 */
namespace GartaTro.AssetType.Isilon.Config
{
    public class IsilonGatherOptions
    {
        public uint DurationInSeconds { get; set; } = 0;
    }
}
