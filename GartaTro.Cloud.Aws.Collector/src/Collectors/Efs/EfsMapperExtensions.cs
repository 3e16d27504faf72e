/*
 * Maps AWS SDK data about EFS into the collector's own model. Convert copies a file system
 * description into a FileSystem tagged with the region's system name. Set fills a FileSystemStats
 * from metric statistics keyed by metric name.
 */
using System;
using Amazon;
using Amazon.ElasticFileSystem;
using Amazon.ElasticFileSystem.Model;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Model.Efs;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Efs
{
    static class EfsMapperExtensions
    {
        public static FileSystem Convert(this FileSystemDescription fileSystem, RegionEndpoint region)
        {
            return new FileSystem
            {
                Region = region.SystemName,
                Arn = fileSystem.FileSystemArn,
                Name = fileSystem.Name,
                PerformanceMode = fileSystem.PerformanceMode.Value,
                ThroughputMode = fileSystem.ThroughputMode.Value,
                StandardSizeInBytes = fileSystem.SizeInBytes.ValueInStandard,
                InfrequentAccessSizeInBytes = fileSystem.SizeInBytes.ValueInIA,
            };
        }

        /// <summary>
        /// Needs all five metric keys in the dictionary, because a missing key makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public static void Set(this FileSystemStats fileSystemStats, System.Collections.Generic.Dictionary<string, MetricStats<double?>> stats)
        {
            fileSystemStats.ClientConnections = stats["ClientConnections"];
            // Only the two byte counters go through PerSecond with 300; the other three metrics
            // are stored as given.
            fileSystemStats.DataReadBytesPerSec = stats["DataReadIOBytes"].PerSecond(300);
            fileSystemStats.DataWriteBytesPerSec = stats["DataWriteIOBytes"].PerSecond(300);
            fileSystemStats.PercentIoLimit = stats["PercentIOLimit"];
            fileSystemStats.PermittedThroughput = stats["PermittedThroughput"];
        }
    }
}
