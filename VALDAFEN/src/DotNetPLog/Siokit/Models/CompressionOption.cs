/*
 * Lets each manifest file choose between raw storage and standard gzip compression.
 */
namespace DotNetPLog.Siokit.Models
{
    public enum CompressionOption
    {
        DoNotCompress,
        CompressUsingStandardGz
    }
}
