/*
 * Fixed spans in seconds for CloudWatch use: SecondsInDay is 86400 and SecondsInWeek is 604800.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	public static class CloudWatchConstants
	{
		public const int SecondsInFiveMinutes = 300;

		public const int SecondsInDay = 24 * 60 * 60;

		public const int SecondsInWeek = 7 * 24 * 60 * 60;
	}
}
