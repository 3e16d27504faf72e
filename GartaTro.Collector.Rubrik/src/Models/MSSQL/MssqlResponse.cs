/*
 * Collects the SQL Server data for the MSSQL resource type: eleven JSON lists plus two single JSON
 * objects, the counters and the default properties. CollectEndpoints registers all thirteen for
 * per-endpoint export, and GetTotalItems sums the list lengths while counting each non-empty
 * object as one item. Every member starts as an empty list or object, so counting and export work
 * even when a collector filled nothing.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models.MSSQL
{
    [ExcludeFromCodeCoverage]
    public class MssqlResponse : CollectorResponseBase
    {
        public List<JObject> SQLDatabases { get; set; } = new List<JObject>();
        public List<JObject> SQLHierarchyDetails { get; set; } = new List<JObject>();
        public List<JObject> SQLDatabasesDetail { get; set; } = new List<JObject>();
        public List<JObject> SQLDatabasesSnapshots { get; set; } = new List<JObject>();
        public List<JObject> SQLDatabasesMissedSnapshots { get; set; } = new List<JObject>();
        public List<JObject> SQLDatabasesInstances { get; set; } = new List<JObject>();
        /// <summary>
        /// Single object rather than a list; it is exported under the key SQLDatabasesCount, not
        /// its property name, and counted as at most one item.
        /// </summary>
        public JObject SQLDatabasesCounters { get; set; } = new JObject();
        public List<JObject> SQLDatabasesAvailabilityGroups { get; set; } = new List<JObject>();
        /// <summary>
        /// Single object like the counters; it adds one item to the total when it has at least one
        /// property.
        /// </summary>
        public JObject SQLDatabasesDefaultProperties { get; set; } = new JObject();
        public List<JObject> SQLDatabasesLiveMounts { get; set; } = new List<JObject>();
        public List<JObject> SQLDatabasesLogShipping { get; set; } = new List<JObject>();
        public List<JObject> SQLDatabasesLiveMountsDetail { get; set; } = new List<JObject>();
        public List<JObject> SQLDatabasesSnapshotsStorageStats { get; set; } = new List<JObject>();

        public MssqlResponse() : base(RubrikResourceType.MSSQL)
        {
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(SQLDatabases), SQLDatabases);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesDetail), SQLDatabasesDetail);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesSnapshots), SQLDatabasesSnapshots);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesMissedSnapshots), SQLDatabasesMissedSnapshots);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesInstances), SQLDatabasesInstances);
            // This key differs from the property name, so a per-endpoint export writes this object
            // to a file ending in -SQLDatabasesCount.json.
            this.EndpointsToSerialize.Add("SQLDatabasesCount", SQLDatabasesCounters);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesAvailabilityGroups), SQLDatabasesAvailabilityGroups);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesDefaultProperties), SQLDatabasesDefaultProperties);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesLiveMounts), SQLDatabasesLiveMounts);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesLogShipping), SQLDatabasesLogShipping);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesLiveMountsDetail), SQLDatabasesLiveMountsDetail);
            this.EndpointsToSerialize.Add(nameof(SQLHierarchyDetails), SQLHierarchyDetails);
            this.EndpointsToSerialize.Add(nameof(SQLDatabasesSnapshotsStorageStats), SQLDatabasesSnapshotsStorageStats);
        }

        public override int GetTotalItems()
        {
            // Adds all eleven list lengths, then one for each non-empty object; for example, 10
            // databases, 10 details and 40 snapshots, with an empty counters object and non-empty
            // default properties, give 61.
            return this.SQLDatabases.Count + this.SQLDatabasesDetail.Count + this.SQLDatabasesSnapshots.Count +
                   this.SQLDatabasesMissedSnapshots.Count + this.SQLDatabasesInstances.Count +
                   this.SQLDatabasesAvailabilityGroups.Count + this.SQLDatabasesLiveMounts.Count +
                   this.SQLDatabasesSnapshotsStorageStats.Count + this.SQLDatabasesLogShipping.Count +
                   this.SQLDatabasesLiveMountsDetail.Count + this.SQLHierarchyDetails.Count +
                   (this.SQLDatabasesDefaultProperties.Count > 0 ? 1 : 0) +
                   (this.SQLDatabasesCounters.Count > 0 ? 1 : 0);
        }
    }
}
