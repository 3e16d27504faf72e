/*
 * Holds fixed application settings: support links and contact, size caps and a day window for the
 * support bundle, metafile age thresholds, and the local data folder. Every member is a static
 * expression-bodied property, so each read returns the constant or recomputes the path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace SeltaRio.Utility.Classes
{
    [ExcludeFromCodeCoverage]
    public struct AppSettings
    {
        public static string SupportSiteUrl => "https://support.example/search?q=collector";
        public static string SupportSiteUrlPe => "https://support.example/search?q=collector";
        public static string SupportEmail => "support@support.example";
        public static string SupportSystemNotification => "https://support.examplevendor.example/hc/en-us/articles/360000165947";
        public static int SupportBundle_MaxTotalSizeMb => 100;
        public static int SupportBundle_MaxTotalLogsSizeMb => 50;
        // Temp
        public static int SupportBundle_MaxTotalTempFilesSizeMb => 50;
        public static int SupportBundle_MaxTotalSiokitsSizeMb => 6;
        public static int SupportBundle_CollectionTimespanDays => 7;
        public static int SupportBundle_MaxTotalWarningFilesMb => 10;
        public static string DataProtectionSupportSiteUrl => "https://support.example/kbdoc/data-protection";

        public struct Metafile
        {
            private static int MAX_DAYS_OLD => 90;
            private static int EXPIRES_AFTER_DAYS => 20;

            /// <summary>
            /// With the values above this is 90 - 20 = 70 days.
            /// </summary>
            public static int IMMINENT_EXPIRATION_THRESHOLD => MAX_DAYS_OLD - EXPIRES_AFTER_DAYS;
            public static string DEFAULT_APP_URL => string.Empty;
        }

        public struct InfoSettings
        {
            /// <summary>
            /// Built from the current user's local application data folder plus a fixed subfolder
            /// name, and evaluated again on every access.
            /// </summary>
            public static string APP_FOLDER_LOCATION => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GartaTro");
        }
    }
}
