/*
 * Turns a byte count into a short human-readable size by picking the largest power of the base
 * that fits and scaling the value into it.
 */
using System;

namespace SeltaRio.Utility.Classes
{
    public static class CapacityHelper
    {
        /// <summary>
        /// Gets a friendly capacity value
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="logBase">
        /// Base used to scale the value (e.g. 1024 or 1000)
        /// </param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        public static string GetFriendlyCapacity(long bytes, int logBase = 1024, int decimalPlaces = 1)
        {
            // Casts to ulong and delegates to the overload below, which does all the work.
            return GetFriendlyCapacity((ulong)bytes, logBase, decimalPlaces);
        }

        /// <summary>
        /// Gets a friendly capacity value
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="logBase">
        /// Base used to scale the value (e.g. 1024 or 1000)
        /// </param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        public static string GetFriendlyCapacity(ulong bytes, int logBase = 1024, int decimalPlaces = 1)
        {
            // Zero is handled first because Math.Log of 0 is negative infinity, which would give
            // no usable scale.
            if (bytes == 0)
            {
                return "0.0 Byte";
            }

            // Truncating the logarithm gives the power index: with bytes = 1536 and base 1024 the
            // log is about 1.06, so scale is 1 and size is 1536 / 1024 = 1.5.
            var scale = (int)Math.Log(bytes, logBase);
            var size = bytes / Math.Pow(logBase, scale);

            string unit = string.Empty;
            switch (scale)
            {
                case 0:
                    unit = "Byte";
                    break;
                case 1:
                    unit = "KiB";
                    break;
                case 2:
                    unit = "MiB";
                    break;
                case 3:
                    unit = "GiB";
                    break;
                case 4:
                    unit = "TiB";
                    break;
                case 5:
                    unit = "PiB";
                    break;
                case 6:
                    unit = "EiB";
                    break;
                case 7:
                    unit = "ZiB";
                    break;
                case 8:
                    unit = "YiB";
                    break;
            }

            // The interpolated string builds a composite format such as "{0:N1} {1}" for one
            // decimal place, so the example yields "1.5 KiB" with the current culture's
            // separators.
            return string.Format($"{{0:N{decimalPlaces}}} {{1}}", size, unit);
        }
    }
}
