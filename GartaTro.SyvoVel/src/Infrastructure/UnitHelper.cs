/*
 * Converts storage sizes between byte, KiB, MiB and GiB units through UnitConverter, passing 0 as
 * the last argument and casting each result to long.
 */
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.SyvoVel.Infrastructure
{
    public static class UnitHelper
    {
        public static long BytesToGib(long bytesCount)
        {
            return (long) UnitConverter.ConvertStorageSizeUnit(bytesCount, StorageSizeUnit.Byte, StorageSizeUnit.GiB, 0);
        }

        /// <summary>
        /// Reads its argument as a MiB count, not as bytes.
        /// </summary>
        public static long MebibytesToGib(long bytesCount)
        {
            return (long) UnitConverter.ConvertStorageSizeUnit(bytesCount, StorageSizeUnit.MiB, StorageSizeUnit.GiB, 0);
        }

        /// <summary>
        /// Forwards to the ulong overload. A negative count is reinterpreted by the unchecked cast
        /// as a very large unsigned value, so callers pass non-negative sizes.
        /// </summary>
        public static long BytesToKib(long bytesCount)
        {
            return BytesToKib((ulong)bytesCount);
        }

        public static long BytesToKib(ulong bytesCount)
        {
            return (long)UnitConverter.ConvertStorageSizeUnit(bytesCount, StorageSizeUnit.Byte, StorageSizeUnit.KiB, 0);
        }

        public static long MibToBytes(ulong mibCount)
        {
            return (long)UnitConverter.ConvertStorageSizeUnit(mibCount, StorageSizeUnit.MiB, StorageSizeUnit.Byte, 0);
        }

        public static long BytesToMib(ulong bytesCount)
        {
            return (long)UnitConverter.ConvertStorageSizeUnit(bytesCount, StorageSizeUnit.Byte, StorageSizeUnit.MiB, 0);
        }
    }
}
