/*
 * Reduce a metric data result's values to one number, differing in how they treat empty and
 * multi-valued results.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	using System.Linq;
	using Amazon.CloudWatch.Model;

	public static class MetricDataResultExtensions
	{
		public static double GetSingleValue( this MetricDataResult result )
		{
			Guard.ArgumentIsNotNull( result, "result" );
			// Throws unless exactly one value exists.
			return result.Values.Single();
		}

		public static double? GetSingleValueOrDefault( this MetricDataResult result )
		{
			Guard.ArgumentIsNotNull( result, "result" );
			// Gives null when empty; two or more values still make Single throw.
			return result.Values.Count > 0 ? result.Values.Single() : ( double? )null;
		}

		public static double? GetFirstValueOrDefault( this MetricDataResult result )
		{
			Guard.ArgumentIsNotNull( result, "result" );
			// Extra values are ignored; with descending scan order this is the newest point.
			return result.Values.Count > 0 ? result.Values.First() : ( double? )null;
		}
	}
}
