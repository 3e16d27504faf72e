/*
 * Connection settings for a cluster: address, credentials, timeout, stack-trace switch,
 * per-ResourceType collector parameter lists, and a get-only string map named PaginationFilter.
 */
using System.Collections.Generic;
using GartaTro.Collector.Rubrik.Utilities;

namespace GartaTro.Collector.Rubrik.Configurations
{
    public interface IConfig
    {
        bool IsStackTraceEnabled { get; set; }
        string ClusterIp { get; set; }
        string Password { get; set; }
        string Username { get; set; }
        int ConnectionTimeout { get; set; }
        Dictionary<ResourceType, List<CollectorParameters>> CollectorFilters { get; set; }
        Dictionary<string, string> PaginationFilter { get; }
    }
}
