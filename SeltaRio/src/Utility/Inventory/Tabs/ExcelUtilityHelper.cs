/*
 * Provides small extension methods on Double, Double? and Int64 for unit scaling and rounding,
 * plus a string cleaner for project names.
 */
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    public static class ExcelUtilityHelper
    {
        public static Double ConvertGigaHertz(this Double value)
        {
            return value / 1000;
        }
        public static Int64 ConvertNullableDoubleToMB(this Double? value)
        {
            if (value == null)
            {
                return 0;
            }
            // The cast truncates before the integer division, so 1536.9 becomes 1536 and then 1.
            return (Int64)value / 1024;
        }
        public static Int64 ConvertLongToMB(this Int64 value)
        {
            return value / 1024;
        }
        public static String SanitizeProjectNameForZip(String projectName)
        {
            // Removes backslash, slash, double quote, asterisk, colon, question mark, angle
            // brackets, pipe and spaces, so "My Proj:1" becomes "MyProj1". A null name throws.
            return projectName.Replace("\\", "").Replace("/", "").Replace("\"", "").Replace("*", "").Replace(":", "").Replace("?", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace(" ", "");
        }
        public static Double? NullableToDecimals(this Double? value, int decimalPoints)
        {
            if (value == null)
            {
                return null;
            }
            return Math.Round((Double)value, decimalPoints);
        }

        public static Double ToDecimalAmount(this Double value, int decimalPoints)
        {
            return Math.Round(value, decimalPoints);
        }
    }
}
