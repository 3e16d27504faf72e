/*
 * One Glacier vault: its region, its identity, and how many archives and bytes it holds.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.S3Glacier
{
	public class GlacierVault
	{
		public string Region { get; set; }
		public string Name { get; set; }
		public string Arn { get; set; }
		public long NumberOfArchives { get; set; }
		public long SizeInBytes { get; set; }
	}
}
