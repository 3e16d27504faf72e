/*
 * Fills a ListMetricsRequest with a namespace, a metric name and dimension filters.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	using Amazon.CloudWatch.Model;

	public static class ListMetricsRequestExtensions
	{
		public static ListMetricsRequest Set( this ListMetricsRequest request, string @namespace, string metricName, string dimensionName, string dimensionValue )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			request.Namespace = @namespace;
			request.MetricName = metricName;
			// Set appends rather than replaces, so calling Set twice leaves two dimension filters.
			request.AddDimensionFilter( dimensionName, dimensionValue );
			return request;
		}

		public static DimensionFilter AddDimensionFilter( this ListMetricsRequest request, string name, string value )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			DimensionFilter dimensionFilter = new DimensionFilter();
			dimensionFilter.Name = name;
			dimensionFilter.Value = value;
			request.Dimensions.Add( new DimensionFilter { Name = name, Value = value } );
			return dimensionFilter;
		}
	}
}
