/*
 * Samples SQL Server performance through the WMI collection handler at a fixed interval for a set
 * duration. Each sample is written as a numbered JSON file, and the method returns the paths
 * written. ReadSqlPerformanceDataAsync drives the loop and the file sequence, while SaveSample
 * reads one sample, serializes it with Newtonsoft.Json and records its path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;
using System.IO;
using Newtonsoft.Json;
using Collector.Next;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel
{
    public class SqlOpticalPrimePerformanceCollection : ISqlOpticalPrimePerformanceCollection
    {
        private const int MillisecondsSamplingMultiplier = 1000;
        private readonly ITrace _logger;
        private readonly IWmiCollectionHandler _wmiCollectionHandler;


        public SqlOpticalPrimePerformanceCollection(ITrace logger,
            IWmiCollectionHandler wmiCollectionHandler)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(wmiCollectionHandler, nameof(wmiCollectionHandler));

            _logger = logger;
            _wmiCollectionHandler = wmiCollectionHandler;
        }

        public async Task<IList<string>> ReadSqlPerformanceDataAsync(SqlOpticalPrimeGatherOptions collectionOptions,
            CancellationToken cancellationToken)
        {
            Enforce.NotNull(collectionOptions, nameof(collectionOptions));

            // This holds milliseconds for Task.Delay: a rate of 5 seconds becomes 5000.
            var collectionOptionsSampleRateInSeconds = collectionOptions.SampleRateInSeconds * MillisecondsSamplingMultiplier;
            var fileList = new List<string>();
            var i = 0;
            var endTime = DateTime.UtcNow.AddSeconds(collectionOptions.CollectionRunDurationInSeconds);

            // The end time is checked only after the delay, so at least one sample is always
            // saved, even for a zero duration. For example, with a 5 s rate and a 12 s duration,
            // samples are taken at about 0, 5 and 10 s plus query time, and the check at about 15
            // s stops the loop.
            do
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                await SaveSample(collectionOptions, i, fileList);

                i++; // increment file sequence
                await Task.Delay(collectionOptionsSampleRateInSeconds, cancellationToken);
            } while (DateTime.UtcNow < endTime);

            return fileList;
        }

        private async Task SaveSample(SqlOpticalPrimeGatherOptions collectionOptions, int i,
            List<string> fileList)
        {
            // File names restart at performance_0.json on each run, so File.CreateText overwrites
            // matching files left in the same directory. The path is added only after Serialize
            // returns.
            var filePath = Path.Combine(collectionOptions.PerformanceFilesOutputDirectory,
                $"performance_{i}.json");

            SqlServerWmiPerformanceModel sample =
                await _wmiCollectionHandler.ReadSqlPerformanceData(collectionOptions.InstanceName);
            using (StreamWriter sw = File.CreateText(filePath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(sw, sample);
                fileList.Add(filePath);
            }
        }
    }
}
