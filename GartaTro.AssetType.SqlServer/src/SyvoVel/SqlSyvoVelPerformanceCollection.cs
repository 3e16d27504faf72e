/*
 * Samples SQL Server performance data repeatedly for a configured duration and writes each sample
 * to its own JSON file. ReadSqlPerformanceDataAsync loops: it checks cancellation, saves one
 * sample, then waits the sampling interval, until the run duration has elapsed. It returns the
 * file paths in the order they were written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.AssetType.SqlServer.SyvoVel.Interfaces;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.AssetType.SqlServer.SyvoVel
{
    public class SqlSyvoVelPerformanceCollection : ISqlSyvoVelPerformanceCollection
    {
        private readonly ITrace _logger;
        private readonly IWmiCollectionHandler _wmiCollectionHandler;

        private const int MillisecondsSamplingMultiplier = 1000;

        public SqlSyvoVelPerformanceCollection(ITrace logger, IWmiCollectionHandler wmiCollectionHandler)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(wmiCollectionHandler, nameof(wmiCollectionHandler));
            _logger = logger;
            _wmiCollectionHandler = wmiCollectionHandler;
        }

        public async Task<IList<string>> ReadSqlPerformanceDataAsync(SqlSyvoVelGatherOptions collectionOptions, CancellationToken cancellationToken)
        {
            Enforce.NotNull(collectionOptions, nameof(collectionOptions));

            // Converted to milliseconds for Task.Delay: a rate of 30 seconds gives 30000.
            var collectionOptionsSampleRateInSeconds = collectionOptions.SampleRateInSeconds * MillisecondsSamplingMultiplier;
            var fileList = new List<string>();
            var i = 0;
            // The end time is fixed before the first sample and the loop is a do-while, so at
            // least one sample is taken even for a zero duration; with 60 seconds and a rate of
            // 30, samples start near 0 s and 30 s.
            var endTime = DateTime.UtcNow.AddSeconds(collectionOptions.CollectionRunDurationInSeconds);

            do
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                await SaveSample(collectionOptions, i, fileList);

                i++;
                // The delay also runs after the last sample, and cancelling during it throws
                // instead of returning the files gathered so far.
                await Task.Delay(collectionOptionsSampleRateInSeconds, cancellationToken);
            }
            while (DateTime.UtcNow < endTime);

            return fileList;
        }

        private async Task SaveSample(SqlSyvoVelGatherOptions collectionOptions, int i, List<string> fileList)
        {
            // Files are numbered performance_0.json, performance_1.json and so on; the output
            // directory must already exist, and File.CreateText overwrites a file of the same
            // name.
            var filePath = Path.Combine(collectionOptions.PerformanceFilesOutputDirectory, $"performance_{i}.json");
            var data = await _wmiCollectionHandler.ReadSqlPerformanceData(collectionOptions.InstanceName);

            using (var file = File.CreateText(filePath))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(file, data);
                // The path is recorded only after serialization has succeeded.
                fileList.Add(filePath);
            }
        }
    }
}
