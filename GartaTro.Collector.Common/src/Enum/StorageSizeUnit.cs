namespace GartaTro.Collector.Common.Enum;

/// <summary>
/// Values are byte counts; decimal units step by 1000, binary units by 1024.
/// </summary>
public enum StorageSizeUnit : long
{
    B = 1L,
    KB = 1000L,
    MB = 1000L * KB,
    GB = 1000L * MB,
    TB = 1000L * GB,
    PB = 1000L * TB,
    KiB = 1024L,
    MiB = 1024L * KiB,
    GiB = 1024L * MiB,
    TiB = 1024L * GiB,
    PiB = 1024L * TiB,
    // Other names callers use for the same units.
    Bytes = B,
    Byte = B,
    Gigabyte = GB,
    Gibibyte = GiB
}
