/*
 * Gives a metric data query either a MetricStat or a metric-math expression; CloudWatch expects
 * each query to use exactly one of the two.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	using Amazon.CloudWatch.Model;

	public static class MetricDataQueryExtensions
	{
		public static MetricStat AddMetricStat( this MetricDataQuery query, int period, string statistic )
		{
			Guard.ArgumentIsNotNull( query, "query" );
			MetricStat metricStat = new MetricStat() { Period = period, Stat = statistic };
			// Any MetricStat the query already had is replaced; the new one is returned so its
			// metric can be set next.
			query.MetricStat = metricStat;
			return metricStat;
		}

		public static MetricDataQuery SetExpression( this MetricDataQuery query, string expression )
		{
			Guard.ArgumentIsNotNull( query, "query" );
			query.Expression = expression;
			return query;
		}
	}
}
