/*
 * Builds one RdsInstances row per standalone RDS instance with a non-blank identifier, followed by
 * one row per RDS cluster, with no sorting. Cluster rows summarize their member instances:
 * identifiers, availability zones and classes are each joined into a comma-separated string by the
 * three helpers, in member order, so the nth entries of the three strings belong to the same
 * member. Clusters are not filtered on identifier, so a cluster without members still yields a
 * row, with empty strings in those columns.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class RdsInstancesDataSource : ISheetDataSource<RdsInstances>
    {
        public IList<RdsInstances> GetRows(AwsRoot awsRoot)
        {
            var output = new List<RdsInstances>();

            // Resources, Rds and both instance lists are dereferenced without null checks, so they
            // must be present.
            foreach (var instance in awsRoot.Resources.Rds.StandaloneInstances)
            {
                // check if InstanceIdentifier is null or empty
                if (!string.IsNullOrWhiteSpace(instance.InstanceIdentifier))
                {

                    output.Add(new RdsInstances
                    {
                        InstanceIdentifier = instance.InstanceIdentifier,
                        ARN = instance.Arn,
                        Engine = instance.Engine,
                        AllocatedStorageGB = instance.AllocatedStorageInGb,
                        MaxAllocatedStorageGB = instance.MaxAllocatedStorageInGb,
                        Region = instance.Region,
                        AvailabilityZone = instance.AvailabilityZone,
                        InstanceClass = instance.InstanceClass,
                        StorageEncrypted = instance.StorageEncrypted,
                        BackupRetentionPeriodInDays = instance.BackupRetentionPeriodInDays
                    });
                }
            }

            foreach (var instance in awsRoot.Resources.Rds.Clusters)
            {
                // Example: members db-a in us-east-1a and db-b in us-east-1b give
                // InstanceIdentifier "db-a, db-b" and AvailabilityZone "us-east-1a, us-east-1b".
                output.Add(new RdsInstances
                {
                    InstanceIdentifier = GetInstanceIdentifier(instance.Instances),
                    ARN = instance.Arn,
                    Engine = instance.Engine,
                    AllocatedStorageGB = instance.AllocatedStorageInGb,
                    MaxAllocatedStorageGB = 0,  // not applicable for Clusters
                    Region = instance.Region,
                    AvailabilityZone = GetAvailabilityZones(instance.Instances),
                    InstanceClass = GetInstanceClasses(instance.Instances),
                    StorageEncrypted = instance.StorageEncrypted,
                    BackupRetentionPeriodInDays = instance.BackupRetentionPeriodInDays
                });
            }

            return output;
        }

        /// <summary>
        /// A null value from a member becomes an empty entry, because string.Join treats null as
        /// empty; an empty member list gives an empty string, while a null list would throw.
        /// </summary>
        private string GetInstanceClasses(List<ClusterInstance> instances)
        {
            var instanceClasses = new List<string>();
            foreach (var instance in instances)
            {
                instanceClasses.Add(instance.InstanceClass);
            }
            return string.Join(", ", instanceClasses);
        }

        private string GetInstanceIdentifier(List<ClusterInstance> instances)
        {
            var instanceIdentifiers = new List<string>();
            foreach (var instance in instances)
            {
                instanceIdentifiers.Add(instance.InstanceIdentifier);
            }
            return string.Join(", ", instanceIdentifiers);
        }

        private string GetAvailabilityZones(List<ClusterInstance> instances)
        {
            var availabilityZones = new List<string>();
            foreach (var instance in instances)
            {
                availabilityZones.Add(instance.AvailabilityZone);
            }
            return string.Join(", ", availabilityZones);
        }
    }
}
