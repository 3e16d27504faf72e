/*
 * Fluent helpers that fill a CloudWatch GetMetricDataRequest with a time window, a scan order,
 * stat queries and metric-math expression queries. Most return the request so calls chain, while
 * the AddQuery variants return the new query or its MetricStat so the caller can set the metric
 * next. Two layouts are built: a hidden five-minute base query per metric with three derived
 * expressions, or three week-period stat queries named minimum, average and maximum that
 * GetMinAvgMaxStats reads back. ConvertToListMetricsRequest and SetDimensions let the first
 * query's metric be looked up with ListMetrics and its dimensions copied back onto every query.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch
{
	using System.Collections.Generic;
	using System.Linq;
	using Amazon.CloudWatch;
	using Amazon.CloudWatch.Model;

	public static class GetMetricDataRequestExtensions
	{
		public static GetMetricDataRequest SetTime( this GetMetricDataRequest request, System.DateTime startTimeUtc, System.DateTime endTimeUtc )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			request.StartTimeUtc = startTimeUtc;
			request.EndTimeUtc = endTimeUtc;
			return request;
		}

		public static GetMetricDataRequest SetTimePastDay( this GetMetricDataRequest request )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			System.DateTime dateTime = System.DateTime.UtcNow;
			// The start is midnight UTC of the previous day, not now minus 24 hours: called at
			// 15:00, the window runs from 00:00 yesterday, about 39 hours.
			request.SetTime( dateTime.AddDays( -1 ).Date, dateTime );
			return request;
		}

		public static GetMetricDataRequest SetSortByDescending( this GetMetricDataRequest request )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			// With timestamps descending, the newest data point comes first, which is the one
			// GetFirstValueOrDefault picks.
			request.ScanBy = ScanBy.TimestampDescending;
			return request;
		}

		public static GetMetricDataRequest SetTimePastWeek( this GetMetricDataRequest request )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			System.DateTime dateTime = System.DateTime.UtcNow;
			// 604800 seconds is 7 × 86400, a window of exactly seven days ending now.
			request.SetTime( dateTime.AddSeconds( -604800 ), dateTime );
			return request;
		}

		public static MetricDataQuery AddQuery( this GetMetricDataRequest request, string queryId, bool returnData = true )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			MetricDataQuery query = new MetricDataQuery() { Id = queryId, ReturnData = returnData };
			request.MetricDataQueries.Add( query );
			return query;
		}

		public static MetricStat AddQueryWithStat( this GetMetricDataRequest request, string queryId, int period, string statistic, bool returnData = true )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			MetricDataQuery query = request.AddQuery( queryId, returnData );
			return query.AddMetricStat( period, statistic );
		}

		public static MetricDataQuery AddQueryWithExpression( this GetMetricDataRequest request, string queryId, string expression, bool returnData = true )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			MetricDataQuery query = request.AddQuery( queryId, returnData );
			return query.SetExpression( expression );
		}

		public static GetMetricDataRequest AddQueriesWithCalculatedMinAvgMax( this GetMetricDataRequest request, string @namespace, IEnumerable<string> metricNames, IEnumerable<Dimension> dimensions, string baseQueryStat = "Average" )
		{
			Guard.ArgumentIsNotNull( metricNames, "metricNames" );
			foreach( string metricName in metricNames )
			{
				// CloudWatch query ids must begin with a lowercase letter; the derived expressions
				// below refer back to this same id.
				string queryId = metricName.ToLowerFirst();
				// The base query is hidden (returnData false) and only feeds the expressions, so
				// two metric names add eight queries, six of which return data.
				MetricStat metricStat = request.AddQueryWithStat( queryId, CloudWatchConstants.SecondsInFiveMinutes, baseQueryStat, false );
				metricStat.SetMetric( @namespace, metricName, dimensions );
				request.AddMinAvgMaxQueriesForExistingQuery( queryId );
			}
			return request;
		}

		public static void AddMinAvgMaxQueriesForExistingQuery( this GetMetricDataRequest request, string originalQueryId, bool returnData = true )
		{
			// Derived ids append Minimum, Average and Maximum to the original id, so id q yields
			// qMinimum, qAverage and qMaximum, each an IF over q with FIRST and MIN, AVG or MAX.
			request.AddQueryWithExpression( originalQueryId + "Minimum", "IF (" + originalQueryId + " == FIRST(" + originalQueryId + "), MIN(" + originalQueryId + "))", returnData );
			request.AddQueryWithExpression( originalQueryId + "Average", "IF (" + originalQueryId + " == FIRST(" + originalQueryId + "), AVG(" + originalQueryId + "))", returnData );
			request.AddQueryWithExpression( originalQueryId + "Maximum", "IF (" + originalQueryId + " == FIRST(" + originalQueryId + "), MAX(" + originalQueryId + "))", returnData );
		}

		public static GetMetricDataRequest AddQueriesWithMinAvgMaxStatsAndSingleValue( this GetMetricDataRequest request, string @namespace, string metricName, IEnumerable<Dimension> dimensions )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			// The dimensions are materialized once, so the sequence is enumerated a single time
			// and shared by the three metrics.
			Dimension[] dimensionArray = dimensions.ToArray();
			// Each query asks for one statistic over a SecondsInWeek period, under the fixed ids
			// that GetMinAvgMaxStats reads.
			var minMetadata = request.AddQueryWithStat( "minimum", CloudWatchConstants.SecondsInWeek, "Minimum", true );
			minMetadata.SetMetric( @namespace, metricName, dimensionArray );

			var avgMetadata = request.AddQueryWithStat( "average", CloudWatchConstants.SecondsInWeek, "Average", true );
			avgMetadata.SetMetric( @namespace, metricName, dimensionArray );

			var maxMetadata = request.AddQueryWithStat( "maximum", CloudWatchConstants.SecondsInWeek, "Maximum", true );
			maxMetadata.SetMetric( @namespace, metricName, dimensionArray );
			return request;
		}

		public static ListMetricsRequest ConvertToListMetricsRequest( this GetMetricDataRequest request )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			// This takes the metric of the first query, so the request needs a first query that
			// has a MetricStat.
			MetricDataQuery query = request.MetricDataQueries[ 0 ];
			var listMetricsRequest = new ListMetricsRequest() { Namespace = query.MetricStat.Metric.Namespace, MetricName = query.MetricStat.Metric.MetricName };
			listMetricsRequest.Dimensions.AddRange( query.MetricStat.Metric.Dimensions.Select( d => new DimensionFilter { Name = d.Name, Value = d.Value } ) );
			return listMetricsRequest;
		}

		public static GetMetricDataRequest SetDimensions( this GetMetricDataRequest request, IEnumerable<Dimension> dimensions )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			List<Dimension> dimensionList = dimensions.ToList();
			foreach( MetricDataQuery query in request.MetricDataQueries )
			{
				// Every query gets the same list instance, which replaces its dimensions; this
				// expects each query to carry a MetricStat.
				query.MetricStat.Metric.Dimensions = dimensionList;
			}
			return request;
		}

		public static GetMetricDataRequest SetDimensions( this GetMetricDataRequest request, ListMetricsResponse listMetricsResponse )
		{
			Guard.ArgumentIsNotNull( request, "request" );
			Guard.ArgumentIsNotNull( listMetricsResponse, "listMetricsResponse" );
			// The first metric found is used, so the response must hold at least one.
			request.SetDimensions( listMetricsResponse.Metrics[ 0 ].Dimensions );
			return request;
		}
	}
}
