/*
 * Gives Unix time in microseconds by multiplying milliseconds by 1000, so sub-millisecond ticks
 * are dropped; Local and Unspecified dates are read as local time.
 */
using System;

namespace GartaTro.Collector.Nutanix.Utilities.Extensions
{
    public static class UnixTimeStamps
    {
        public static long ToUnixTimeMicroSeconds(this DateTime date)
        {
            var convertDate = new DateTimeOffset(date).ToUnixTimeMilliseconds();
            return convertDate * Convert.ToInt64(1000);
        }
    }

}
