/*
 * Per-cluster metric statistics, one MetricStats of nullable doubles per metric. Each stays null
 * until assigned, and inside a MetricStats a null value means that statistic had no data point.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Rds
{
	public class DatabaseClusterStats
	{
		public MetricStats<double?> ActiveTransactions { get; set; }
		public MetricStats<double?> CpuUtilization { get; set; }
		public MetricStats<double?> DatabaseConnections { get; set; }
		public MetricStats<double?> NetworkReceiveThroughput { get; set; }
		public MetricStats<double?> NetworkTransmitThroughput { get; set; }
		public MetricStats<double?> Queries { get; set; }
		public MetricStats<double?> ReadIops { get; set; }
		public MetricStats<double?> ReadThroughput { get; set; }
		public MetricStats<double?> VolumeBytesUsed { get; set; }
		public MetricStats<double?> VolumeReadIops { get; set; }
		public MetricStats<double?> VolumeWriteIops { get; set; }
		public MetricStats<double?> WriteIops { get; set; }
		public MetricStats<double?> WriteThroughput { get; set; }
	}
}
