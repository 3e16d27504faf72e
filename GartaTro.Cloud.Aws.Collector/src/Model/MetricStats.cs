/*
 * Minimum, average and maximum of one metric, with extensions that divide nullable doubles by a
 * period or cast them to long.
 */
namespace GartaTro.Cloud.Aws.Collector.Model
{
	using Newtonsoft.Json;
	using GartaTro.Cloud.Aws.Collector.Utilities;

	public class MetricStats<T>
	{
		[JsonIgnore]
		public string Name { get; set; }

		public T Minimum { get; set; }
		public T Average { get; set; }
		public T Maximum { get; set; }
	}

    public static class MetricStatsExtensions
    {
		/// <summary>
		/// Lifted division keeps null values null; with the default period 300, an Average of 600
		/// becomes 2. Name is not copied.
		/// </summary>
		public static MetricStats<double?> PerSecond( this MetricStats<double?> stats, int period = 300 )
		{
			Guard.ArgumentIsNotNull( stats, "stats" );
			return new MetricStats<double?> {
				Minimum = stats.Minimum / period,
				Average = stats.Average / period,
				Maximum = stats.Maximum / period
			};
		}

		/// <summary>
		/// Explicit casts truncate toward zero, so 2.9 becomes 2, and nulls stay null.
		/// </summary>
		public static MetricStats<long?> ToLong( this MetricStats<double?> stats )
		{
			Guard.ArgumentIsNotNull( stats, "stats" );
			return new MetricStats<long?> {
				Minimum = ( long?)stats.Minimum,
				Average = ( long?)stats.Average,
				Maximum = ( long?)stats.Maximum
			};
		}
    }
}
