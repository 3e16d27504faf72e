/*
 * Groups four SQL-related lists into the single object that Resources.Databases holds; any list
 * stays null if it is not set.
 */
using System.Collections.Generic;

namespace GartaTro.Azure.Common.Models
{
    public class DatabasesAndServers
    {
        public IList<Server> Servers { get; set; }
        public IList<Database> Databases { get; set; }
        public IList<ElasticPool> ElasticPools { get; set; }
        public IList<ManagedInstance> ManagedInstances { get; set; }
    }
}
