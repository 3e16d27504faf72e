/*
 * Scales a value by the ratio of two Metric values and rounds it to two decimals.
 */
using System;

namespace GartaTro.Azure.Common.Excel.Helpers
{
    public static class UnitConverter
    {
        public static double Convert(double value, Metric inputMetric, Metric outputMetric)
        {
            var convertFactor = (double)inputMetric / (double)outputMetric;
            // A zero outputMetric returns 0 instead of applying an infinite or NaN factor.
            return Math.Round((long)outputMetric == 0 ? 0 : value * convertFactor, 2);
        }
    }
}
