using System.Collections.Generic;
using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Sql.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.Databases
{
    /// <summary>
    /// SQL servers of the subscription with their databases and elastic pools, and the SQL managed
    /// instances; written as one object holding the four lists.
    /// </summary>
    public class DatabasesResponse : CollectorResponseBase
    {
        public DatabasesResponse() : base(AzureResourceGroup.Databases)
        {
        }

        public List<ServerInner> Servers { get; } = new List<ServerInner>();

        public List<DatabaseInner> Databases { get; } = new List<DatabaseInner>();

        public List<ElasticPoolInner> ElasticPools { get; } = new List<ElasticPoolInner>();

        public List<ManagedInstanceInner> ManagedInstances { get; } = new List<ManagedInstanceInner>();

        public override int TotalItems => Servers.Count + Databases.Count + ElasticPools.Count + ManagedInstances.Count;

        public override object Content => this;
    }
}
