/*
 * Chooses, per file, whether the writer gzips its data or copies it raw.
 */
namespace GartaTro.Collector.Siokit.Common.Models
{
    public enum CompressionOption
    {
        DoNotCompress,
        CompressUsingStandardGz
    }
}
