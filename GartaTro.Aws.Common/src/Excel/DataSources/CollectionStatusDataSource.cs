/*
 * Builds one status row per AWS region for a spreadsheet sheet, pairing each region code with the
 * collection status recorded for EC2, EFS, RDS, S3 buckets and S3 Glacier in that region. The
 * region codes and the five status arrays are parallel arrays of 23 entries each. A single loop
 * reads all of them at the same index, so position i in every array must describe the same region.
 */
using System.Collections.Generic;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class CollectionStatusDataSource : ISheetDataSource<CollectionStatus>
    {
        /// <summary>
        /// Reads every value from awsRoot.Status, so a null awsRoot, Status or service member
        /// throws NullReferenceException before any row is built. Otherwise the returned list holds
        /// exactly one row per entry in zones, in the order listed there, even when a status value
        /// is null.
        /// </summary>
        public IList<CollectionStatus> GetRows(AwsRoot awsRoot)
        {
            // Region codes drive the loop below: the length of this array sets the row count, and
            // each code's position decides which element of the status arrays lands in its row.
            // Adding or moving a region here needs the same change, at the same index, in all five
            // arrays below. A shorter status array makes the loop throw IndexOutOfRangeException,
            // and a reordered one attaches the wrong status to a region.
            var zones = new[]
            {
                "us-east-1", "us-east-2", "us-west-1", "us-west-2", "eu-north-1", "eu-west-1", "eu-west-2", "eu-west-3",
                "eu-central-1", "eu-south-1", "ap-east-1", "ap-northeast-1", "ap-northeast-2", "ap-northeast-3", "ap-south-1", "ap-southeast-1",
                "ap-southeast-2", "sa-east-1", "cn-north-1", "cn-northwest-1", "ca-central-1", "me-south-1", "af-south-1"
            };

            // EC2 status per region, in the same order as zones: index 0 is UsEast1, matching
            // "us-east-1", and index 22 is AfSouth1, matching "af-south-1".
            var ec2 = new[]
            {
                awsRoot.Status.Ec2.UsEast1, awsRoot.Status.Ec2.UsEast2, awsRoot.Status.Ec2.UsWest1, awsRoot.Status.Ec2.UsWest2, awsRoot.Status.Ec2.EuNorth1, awsRoot.Status.Ec2.EuWest1, awsRoot.Status.Ec2.EuWest2, awsRoot.Status.Ec2.EuWest3,
                awsRoot.Status.Ec2.EuCentral1, awsRoot.Status.Ec2.EuSouth1, awsRoot.Status.Ec2.ApEast1, awsRoot.Status.Ec2.ApNortheast1, awsRoot.Status.Ec2.ApNortheast2, awsRoot.Status.Ec2.ApNortheast3, awsRoot.Status.Ec2.ApSouth1, awsRoot.Status.Ec2.ApSoutheast1,
                awsRoot.Status.Ec2.ApSoutheast2, awsRoot.Status.Ec2.SaEast1, awsRoot.Status.Ec2.CnNorth1, awsRoot.Status.Ec2.CnNorthwest1, awsRoot.Status.Ec2.CaCentral1, awsRoot.Status.Ec2.MeSouth1, awsRoot.Status.Ec2.AfSouth1
            };

            var efs = new[]
            {
                awsRoot.Status.Efs.UsEast1, awsRoot.Status.Efs.UsEast2, awsRoot.Status.Efs.UsWest1, awsRoot.Status.Efs.UsWest2, awsRoot.Status.Efs.EuNorth1, awsRoot.Status.Efs.EuWest1, awsRoot.Status.Efs.EuWest2, awsRoot.Status.Efs.EuWest3,
                awsRoot.Status.Efs.EuCentral1, awsRoot.Status.Efs.EuSouth1, awsRoot.Status.Efs.ApEast1, awsRoot.Status.Efs.ApNortheast1, awsRoot.Status.Efs.ApNortheast2, awsRoot.Status.Efs.ApNortheast3, awsRoot.Status.Efs.ApSouth1, awsRoot.Status.Efs.ApSoutheast1,
                awsRoot.Status.Efs.ApSoutheast2, awsRoot.Status.Efs.SaEast1, awsRoot.Status.Efs.CnNorth1, awsRoot.Status.Efs.CnNorthwest1, awsRoot.Status.Efs.CaCentral1, awsRoot.Status.Efs.MeSouth1, awsRoot.Status.Efs.AfSouth1
            };

            var rds = new[]
            {
                awsRoot.Status.Rds.UsEast1, awsRoot.Status.Rds.UsEast2, awsRoot.Status.Rds.UsWest1, awsRoot.Status.Rds.UsWest2, awsRoot.Status.Rds.EuNorth1, awsRoot.Status.Rds.EuWest1, awsRoot.Status.Rds.EuWest2, awsRoot.Status.Rds.EuWest3,
                awsRoot.Status.Rds.EuCentral1, awsRoot.Status.Rds.EuSouth1, awsRoot.Status.Rds.ApEast1, awsRoot.Status.Rds.ApNortheast1, awsRoot.Status.Rds.ApNortheast2, awsRoot.Status.Rds.ApNortheast3, awsRoot.Status.Rds.ApSouth1, awsRoot.Status.Rds.ApSoutheast1,
                awsRoot.Status.Rds.ApSoutheast2, awsRoot.Status.Rds.SaEast1, awsRoot.Status.Rds.CnNorth1, awsRoot.Status.Rds.CnNorthwest1, awsRoot.Status.Rds.CaCentral1, awsRoot.Status.Rds.MeSouth1, awsRoot.Status.Rds.AfSouth1
            };

            // S3 bucket status comes from the S3Buckets member, while the row column it fills is
            // named S3; the glacier array below likewise comes from S3Glacier and fills S3Glacier.
            var s3 = new[]
            {
                awsRoot.Status.S3Buckets.UsEast1, awsRoot.Status.S3Buckets.UsEast2, awsRoot.Status.S3Buckets.UsWest1, awsRoot.Status.S3Buckets.UsWest2, awsRoot.Status.S3Buckets.EuNorth1, awsRoot.Status.S3Buckets.EuWest1, awsRoot.Status.S3Buckets.EuWest2, awsRoot.Status.S3Buckets.EuWest3,
                awsRoot.Status.S3Buckets.EuCentral1, awsRoot.Status.S3Buckets.EuSouth1, awsRoot.Status.S3Buckets.ApEast1, awsRoot.Status.S3Buckets.ApNortheast1, awsRoot.Status.S3Buckets.ApNortheast2, awsRoot.Status.S3Buckets.ApNortheast3, awsRoot.Status.S3Buckets.ApSouth1, awsRoot.Status.S3Buckets.ApSoutheast1,
                awsRoot.Status.S3Buckets.ApSoutheast2, awsRoot.Status.S3Buckets.SaEast1, awsRoot.Status.S3Buckets.CnNorth1, awsRoot.Status.S3Buckets.CnNorthwest1, awsRoot.Status.S3Buckets.CaCentral1, awsRoot.Status.S3Buckets.MeSouth1, awsRoot.Status.S3Buckets.AfSouth1
            };

            var glacier = new[]
            {
                awsRoot.Status.S3Glacier.UsEast1, awsRoot.Status.S3Glacier.UsEast2, awsRoot.Status.S3Glacier.UsWest1, awsRoot.Status.S3Glacier.UsWest2, awsRoot.Status.S3Glacier.EuNorth1, awsRoot.Status.S3Glacier.EuWest1, awsRoot.Status.S3Glacier.EuWest2, awsRoot.Status.S3Glacier.EuWest3,
                awsRoot.Status.S3Glacier.EuCentral1, awsRoot.Status.S3Glacier.EuSouth1, awsRoot.Status.S3Glacier.ApEast1, awsRoot.Status.S3Glacier.ApNortheast1, awsRoot.Status.S3Glacier.ApNortheast2, awsRoot.Status.S3Glacier.ApNortheast3, awsRoot.Status.S3Glacier.ApSouth1, awsRoot.Status.S3Glacier.ApSoutheast1,
                awsRoot.Status.S3Glacier.ApSoutheast2, awsRoot.Status.S3Glacier.SaEast1, awsRoot.Status.S3Glacier.CnNorth1, awsRoot.Status.S3Glacier.CnNorthwest1, awsRoot.Status.S3Glacier.CaCentral1, awsRoot.Status.S3Glacier.MeSouth1, awsRoot.Status.S3Glacier.AfSouth1
            };

            // Filled in zone order and returned as is. Unlike the EC2 and ECS sources, no sorting
            // is applied, so the sheet keeps the region order defined by zones.
            var statusRows = new List<CollectionStatus>();

            // Regional rows
            for (int i = 0; i < zones.Length; i++)
            {
                // Row i copies index i from every array, e.g. i = 1 yields Zone "us-east-2" with
                // the UsEast2 value of each service.
                statusRows.Add(new CollectionStatus
                {
                    Zone = zones[i],
                    EC2 = ec2[i],
                    EFS = efs[i],
                    RDS = rds[i],
                    S3 = s3[i],
                    S3Glacier = glacier[i]
                });
            }

            return statusRows;
        }
    }
}
