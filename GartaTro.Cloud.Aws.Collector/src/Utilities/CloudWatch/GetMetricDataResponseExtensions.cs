/*
 * Reads results back out of a GetMetricDataResponse by query id and assembles the three-statistic
 * layout into a MetricStats.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	using System.Linq;
	using Amazon.CloudWatch.Model;
	using GartaTro.Cloud.Aws.Collector.Model;

	public static class GetMetricDataResponseExtensions
	{
		public static MetricDataResult GetResult( this GetMetricDataResponse response, string queryId )
		{
			Guard.ArgumentIsNotNull( response, "response" );
			// Single throws if no result, or more than one, has this id.
			return response.MetricDataResults.Single( r => r.Id == queryId );
		}

		public static MetricStats<double?> GetMinAvgMaxStats( this GetMetricDataResponse response, string metricName )
		{
			Guard.ArgumentIsNotNull( response, "response" );
			// These ids match those set by AddQueriesWithMinAvgMaxStatsAndSingleValue; each result
			// must hold at most one value, and an empty result gives null.
			double? minimum = response.GetResult( "minimum" ).GetSingleValueOrDefault();
			double? average = response.GetResult( "average" ).GetSingleValueOrDefault();
			double? maximum = response.GetResult( "maximum" ).GetSingleValueOrDefault();

			return new MetricStats<double?> { Name = metricName, Minimum = minimum, Average = average, Maximum = maximum };
		}
	}
}
