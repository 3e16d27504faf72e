/*
 * Maps one Glacier DescribeVaultOutput into the collector's GlacierVault model, tagging it with
 * the region it was listed from.
 */
using Amazon;
using Amazon.Glacier.Model;
using GartaTro.Cloud.Aws.Collector.Model.S3Glacier;

namespace GartaTro.Cloud.Aws.Collector.Collectors.S3Glacier
{
    internal static class S3GlacierMapperExtensions
    {
        /// <summary>
        /// Values are copied field by field; only the region's SystemName is stored, not the
        /// endpoint object.
        /// </summary>
        public static GlacierVault Convert (this DescribeVaultOutput vault, RegionEndpoint region)
        {
            return new GlacierVault ()
            {
                Region = region.SystemName,
                Name = vault.VaultName,
                Arn = vault.VaultARN,
                NumberOfArchives = vault.NumberOfArchives,
                SizeInBytes = vault.SizeInBytes
            };
        }
    }
}
