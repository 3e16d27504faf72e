/*
 * Turns host status enum names into capitalized display words, and timestamps given as text or
 * DateTime into display strings; empty input maps to an empty string.
 */
using System;

namespace SeltaRio.Utility.Inventory {
    public static class HostConnectInfoOverallStatusHelper
    {
        public static string ConvertHostConnectInfoOverallStatus(string value)
        {
            HostConnectInfoOverallStatus parsed = HostConnectInfoOverallStatus.gray;
            // Matching is case-sensitive, and a numeric string also parses; a number outside the
            // four handled members falls through to the empty result.
            if (Enum.TryParse(value, out parsed))
            {
                switch (parsed)
                {
                    case HostConnectInfoOverallStatus.gray:
                        return "Gray";
                    case HostConnectInfoOverallStatus.green:
                        return "Green";
                    case HostConnectInfoOverallStatus.red:
                        return "Red";
                    case HostConnectInfoOverallStatus.yellow:
                        return "Yellow";
                }
            }

            return string.Empty;
        }
    }

    public static class Helpers
    {
        /// <summary>
        /// 1024 cubed, which is 1,073,741,824.
        /// </summary>
        public static double THREE_BYTES_LEVELS = 1024.0 * 1024.0 * 1024.0;

        public static string ConvertDateTimeStringToString(this string dateTime, bool twentyFourHourClock = true)
        {
            if (string.IsNullOrEmpty(dateTime))
            {
                return "";
            }

            // Parse throws on unreadable text, and the offset is applied first so the time shown
            // is in UTC.
            return DateTimeOffset.Parse(dateTime).UtcDateTime.ConvertDateTimeToString(twentyFourHourClock);
        }

        public static string ConvertDateTimeToString(this DateTime dateTime, bool twentyFourHourClock = true)
        {
            if (dateTime == DateTime.MinValue)
            {
                return "";
            }

            // False uses the current culture's default general format rather than a fixed pattern.
            if (!twentyFourHourClock)
            {
                return dateTime.ToString();
            }

            return dateTime.ToString("%M/%d/yyyy %H:mm");
        }
    }
}
