/*
 * Attach a new metric, optionally with dimensions, to a MetricStat.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	using System.Collections.Generic;
	using Amazon.CloudWatch.Model;

	public static class MetricStatExtensions
	{
		public static Metric SetMetric( this MetricStat metricStat, string @namespace, string metricName )
		{
			Guard.ArgumentIsNotNull( metricStat, "metricStat" );
			Metric metric = new Metric() { Namespace = @namespace, MetricName = metricName };
			// Any metric already set is replaced, so dimensions added to it earlier are discarded.
			metricStat.Metric = metric;
			return metric;
		}

		public static MetricStat SetMetric( this MetricStat metricStat, string @namespace, string metricName, IEnumerable<Dimension> dimensions )
		{
			Guard.ArgumentIsNotNull( metricStat, "metricStat" );
			Metric metric = metricStat.SetMetric( @namespace, metricName );
			// The given dimensions are copied into the fresh metric; this overload returns the
			// MetricStat, not the metric, so calls chain on the stat.
			metric.Dimensions.AddRange( dimensions );
			return metricStat;
		}
	}
}
