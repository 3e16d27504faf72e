/*
 * Carries the settings for one gathering run: the target instance and server, whether to collect
 * performance data, the run length and sample interval in seconds, an output directory, WMI
 * connection options and two names.
 */
using System;

namespace GartaTro.AssetType.SqlServer.Performance
{
    public class SqlSyvoVelGatherOptions
    {
        public string InstanceName { get; set; }
        public Guid ServerUuid { get; set; }
        public bool CollectPerformance { get; set; }
        public int CollectionRunDurationInSeconds { get; set; }
        public int SampleRateInSeconds { get; set; }
        public string PerformanceFilesOutputDirectory { get; set; }
        public WmiConnectionOptions WmiConnectionOptions { get; set; }
        public string SiokitFileName { get; set; }
        public string OpProjectName { get; set; }
    }
}
