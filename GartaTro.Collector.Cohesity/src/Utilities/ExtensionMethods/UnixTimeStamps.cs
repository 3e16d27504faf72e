/*
 * Extension that converts a DateTime to whole seconds since the Unix epoch in UTC.
 */
using System;

namespace GartaTro.Collector.Cohesity.Utilities.ExtensionMethods
{
    public static class UnixTimeStamps
    {
        public static long ToUnixTimeSeconds(this DateTime date)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Unspecified or local times are converted to UTC first. Convert.ToInt64 rounds
            // fractional seconds to even, so 2.5 becomes 2.
            return Convert.ToInt64((date.ToUniversalTime() - epoch).TotalSeconds);
        }
    }
}
