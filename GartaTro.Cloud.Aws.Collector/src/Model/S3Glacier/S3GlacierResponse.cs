/*
 * Collector result for Glacier vaults, bound to AwsResourceGroup.S3Glacier, whose item count is
 * the number of vaults in its list.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.S3Glacier
{
	using System.Collections.Generic;
	using GartaTro.Cloud.Aws.Collector.Collectors;
	using GartaTro.Cloud.Aws.Collector.Utilities.Status;

	public class S3GlacierResponse : CollectorResponseBase
	{
		public List<GlacierVault> Vaults { get; } = new List<GlacierVault>();

		public S3GlacierResponse( ResourceGroupStatus status )
			: base( AwsResourceGroup.S3Glacier, status )
		{
		}

		public override int TotalItems => this.Vaults.Count;
	}
}
