/*
 * Extension helpers turn date-time text or DateTime values into display strings, and return an
 * empty string for null, empty or DateTime.MinValue input; the string form parses and converts to
 * UTC, then passes the result to the DateTime form for formatting.
 */
using System;
using System.Windows;

namespace SeltaRio.Utility.Inventory
{
    public static class Helpers
    {
		public static double THREE_BYTES_LEVELS = Math.Pow(1024, 3);

        /// <summary>
        /// Convert string input to datetime
        /// Example: 2/20/2022 6:01:13 PM +00:00
        /// Example: 2/22/2022 10:35:12 AM +00:00
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="twentyFourHourClock"></param>
        /// <returns></returns>
        public static string ConvertDateTimeStringToString(this string dateTime, bool twentyFourHourClock = true)
        {
            if (string.IsNullOrEmpty(dateTime))
                return "";

            // Unparseable text throws; 2/20/2022 6:01:13 PM +00:00 yields 2/20/2022 18:01.
            return DateTimeOffset.Parse(dateTime).UtcDateTime.ConvertDateTimeToString(twentyFourHourClock);
        }

        public static string ConvertDateTimeToString(this DateTime dateTime, bool twentyFourHourClock = true)
        {
            if (dateTime == DateTime.MinValue)
                return "";

            // Uses the current culture's default format.
            if (!twentyFourHourClock)
                return dateTime.ToString();

            return dateTime.ToString("%M/%d/yyyy %H:mm");
        }
    }
}
