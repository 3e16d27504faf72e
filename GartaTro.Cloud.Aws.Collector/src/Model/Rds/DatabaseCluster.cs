/*
 * Describes one database cluster: its identity, engine, sizing, encryption and backup settings,
 * plus its instances and collected metric statistics.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Rds
{
	using System.Collections.Generic;

	public class DatabaseCluster
	{
		public string Region { get; set; }
		public string Arn { get; set; }
		public string ClusterIdentifier { get; set; }
		public string Engine { get; set; }
		public string Status { get; set; }
		public int Capacity { get; set; }
		public int AllocatedStorageInGb { get; set; }
		public bool StorageEncrypted { get; set; }
		public int BackupRetentionPeriodInDays { get; set; }
		/// <summary>
		/// These are getter-only and created empty with each cluster, so callers add to them rather
		/// than replace them.
		/// </summary>
		public List<DatabaseInstance> Instances { get; } = new List<DatabaseInstance>();
		public DatabaseClusterStats Statistics { get; } = new DatabaseClusterStats();
	}
}
