/*
 * Appends a named dimension to a metric and returns it, leaving earlier dimensions in place.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	using Amazon.CloudWatch.Model;

	public static class MetricExtensions
	{
		public static Dimension AddDimension( this Metric metric, string name, string value )
		{
			Guard.ArgumentIsNotNull( metric, "metric" );
			Dimension dimension = new Dimension() { Name = name, Value = value };
			metric.Dimensions.Add( dimension );
			return dimension;
		}
	}
}
