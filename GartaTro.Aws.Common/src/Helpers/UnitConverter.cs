/*
 * Static numeric helpers. Convert rescales a value by the ratio of the underlying values of two
 * Metric enum members, and ConvertEcsCpuUnits divides ECS CPU units by 1024.
 */
using System;

namespace GartaTro.Aws.Common.Helpers
{
    public static class UnitConverter
    {
        public static double Convert(double value, Metric inputMetric, Metric outputMetric)
        {
            var normalisedMetric = (double)inputMetric / (long)outputMetric;

            // Dividing by a zero output value gives infinity or NaN instead of throwing, so the
            // zero check returns 0. Example: with input value 1000 and output value 1, a value of
            // 2.5 gives 2500. Math.Round then keeps two decimals, rounding midpoints to even.
            return Math.Round((long)outputMetric == 0 ? 0 : value * normalisedMetric, 2);
        }

        public static decimal ConvertEcsCpuUnits(decimal cpuUnits, int decimals)
        {
            // Uses decimal division, so 512 at two decimals gives 0.5. A decimals value outside 0
            // to 28 makes Math.Round throw.
            return Math.Round(cpuUnits / 1024, decimals);
        }
    }
}
