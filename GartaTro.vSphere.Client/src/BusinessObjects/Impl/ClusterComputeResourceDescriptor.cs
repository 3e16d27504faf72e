/*
 * Describes cluster compute resources by their type name and a property list that puts eight
 * cluster-specific names before the nine compute resource names.
 */
using System.Linq;

namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class ClusterComputeResourceDescriptor : IManagedEntityDescriptor
    {
        private static readonly string[] DefaultChildPropertyNames =
        {
            "actionHistory",
            "configuration",
            "drsRecommendation",
            "drsFault",
            "hciConfig",
            "migrationHistory",
            "recommendation",
            "summaryEx"
        };

        public ClusterComputeResourceDescriptor()
        {
            // The base descriptor returns a new nine-name array on each read, so this merge gives
            // 8 + 9 = 17 names, cluster names first, fixed at construction. Concat would keep any
            // duplicates.
            var computeResourceDescriptor = new ComputeResourceDescriptor();
            var childPropertyNames = computeResourceDescriptor.ChildPropertyNames;

            if (childPropertyNames != null && childPropertyNames.Length != 0)
            {
                // Merge default child properties with those of the compute resource descriptor
                ChildPropertyNames = DefaultChildPropertyNames
                    .Concat(childPropertyNames)
                    .ToArray();
            }
        }

        // Unique name of the managed type
        public string Name => "ClusterComputeResource";

        // Sets of properties to obtain from the child managed objects if any
        public string[] ChildPropertyNames { get; }
    }
}
