/*
 * Carries the settings for one gathering run: target instance and server identifier, whether to
 * collect performance, run length and sample interval in seconds, output directory, WMI connection
 * options, and two file and project names.
 */
using System;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance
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
