using System;
using GartaTro.Collector.Common.Enum;

namespace GartaTro.Collector.Common.Helper;

public static class UnitConverter
{
    /// <summary>
    /// Converts using the enum values as byte counts, e.g. 1.5 GB to MiB is 1.5 × 10⁹ / 1048576 ≈
    /// 1430.51.
    /// </summary>
    public static double ConvertStorageSizeUnit(
        this double value, 
        StorageSizeUnit inputMetric, 
        StorageSizeUnit outputMetric, 
        int decimalPlaces = 2)
    {
        var num = (double)inputMetric / (double)outputMetric;
        // Guards a zero output unit; every defined unit is nonzero.
        var result = (long)outputMetric == 0L ? 0d : value * num;

        return Math.Round(result, decimalPlaces);
    }
}
