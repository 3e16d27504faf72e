/*
 * Holds fixed application settings as static computed properties: support contact points, size and
 * day limits for the support bundle, metafile age thresholds and the local data folder. Each value
 * is recomputed on every read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace SeltaRio.Utility.Classes
{
	[ExcludeFromCodeCoverage]
	public struct AppSettings
	{
		
		public static string SupportSiteUrl => "https://support.examplevendor.example";
		public static string SupportSiteUrlPe => "https://support.examplevendor.example/hc/en-us/articles/360034690333";
		public static string SupportSystemNotification => "https://support.examplevendor.example/hc/en-us/articles/360000165947";
		public static string SupportEmail => "support@examplevendor.example";
		public static int SupportBundle_MaxTotalSizeMb => 100;
		public static int SupportBundle_MaxTotalLogsSizeMb => 50;
		public static int SupportBundle_MaxTotalTempFilesSizeMb => 50;
		public static int SupportBundle_MaxTotalSiokitsSizeMb => 6;
		public static int SupportBundle_CollectionTimespanDays => 7;
		public static int SupportBundle_MaxTotalWarningFilesMb => 10;

		public struct Metafile
		{
			private static int MAX_DAYS_OLD => 90;
			private static int EXPIRES_AFTER_DAYS => 20;
			/// <summary>
			/// With the values above, this is 90 - 20 = 70.
			/// </summary>
			public static int IMMINENT_EXPIRATION_THRESHOLD => MAX_DAYS_OLD - EXPIRES_AFTER_DAYS;
			public static string DEFAULT_APP_URL => string.Empty;
		}

		public struct InfoSettings
		{
			/// <summary>
			/// Resolves to a vendor folder under the current user's local application data; the
			/// folder is not created here.
			/// </summary>
			public static string APP_FOLDER_LOCATION => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ExampleVendor");
		}
	}

}
