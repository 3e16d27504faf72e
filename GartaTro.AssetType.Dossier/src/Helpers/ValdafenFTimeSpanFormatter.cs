using System;

namespace GartaTro.AssetType.Dossier.Helpers
{
    public static class ValdafenFTimeSpanFormatter
    {
        /// <summary>
        /// Picks the coarsest unit that applies, e.g. 90 minutes gives "1 hours, 30 minutes, 0
        /// seconds".
        /// </summary>
        public static string Format(TimeSpan ts)
        {
            // The check includes exactly one day, so 24 hours shows as "1 days" rather than
            // falling to the hours branch.
            if (ts.TotalDays >= 1)
            {
                return string.Format("{0:0} days, {1:0} hours, {2:0} minutes", ts.Days, ts.Hours, ts.Minutes);
            }

            if (ts.TotalHours >= 1)
            {
                return string.Format("{0:0} hours, {1:0} minutes, {2:0} seconds", ts.Hours, ts.Minutes, ts.Seconds);
            }

            return string.Format("{0:0} minutes, {1:0} seconds", ts.Minutes, ts.Seconds);
        }
    }
}
