/*
 * Holds collector settings: a default region name, three region lists that callers fill in (only
 * the list instances are fixed), and a performance-data flag.
 */
using System.Collections.Generic;
using Amazon;

namespace GartaTro.Cloud.Aws.Collector
{
    public class Config
    {
        public string DefaultRegion { get; set; }

        public List<string> AllRegions { get; } = new List<string>();
        public List<string> SelectedRegions { get; } = new List<string>();
        public List<string> RegionsToQuery { get; } = new List<string>();

        public bool QueryPerformanceData { get; set; }
    }
}
