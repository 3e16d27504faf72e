namespace GartaTro.WelleVex.AsupParser.Tests
{
    /// <summary>
    /// A small hand-made autosupport text: a header, GENERAL INFO (serial number, version), SERVER
    /// USAGE (an active tier table) and DETAILED STATISTICS (cleaning configuration), LF endings.
    /// </summary>
    internal static class AsupText
    {
        public static string Make(string serial = "SN0000001", string version = "OS 7.4.0.5-123456", string extra = "") => string.Join("\n",
            "Generated: Mon Jan  1 00:00:00 2024",
            "Subject: autosupport: daily",
            "",
            "==========GENERAL INFO==========",
            "VERSION=" + version,
            "SYSTEM_SERIALNO=" + serial,
            "MODEL_NO=M100",
            "",
            "==========SERVER USAGE==========",
            "Active Tier:",
            "Resource           Size GiB   Used GiB   Avail GiB   Use%",
            "----------------   --------   --------   ---------   ----",
            "/data: post-comp     5000.0      500.0      4500.0    10%",
            "----------------   --------   --------   ---------   ----",
            "",
            " * Estimated based on last cleaning",
            "",
            "==========DETAILED STATISTICS==========",
            "Filesystem Cleaning Configuration",
            "---------------------------------",
            "50 Percent Throttle",
            "Schedule: Tue 0600",
            "",
            "End" + extra) + "\n";
    }
}
