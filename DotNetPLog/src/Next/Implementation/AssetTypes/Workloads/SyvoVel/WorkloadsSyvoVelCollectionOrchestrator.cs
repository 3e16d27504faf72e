/*
 * Turns one SQL Server instance's collected data into a finished manifest of files. Both runs
 * first get the configuration dictionary from the config collector and add a metadata entry to it.
 * Each dictionary entry is then serialized to an indented JSON temp file. The performance run also
 * creates the output directory and, unless the summary edition contains "express", adds the
 * performance collector's file paths as local files in a "performance" folder. Each run returns
 * its own BlockingCollection, marked complete before it is handed back, so consumers see a fixed
 * set of entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Collector.Next;
using Collector.Next.Interfaces;
using Collector.Next.Manifest;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;
using Newtonsoft.Json;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel
{
    public class WorkloadsSyvoVelCollectionOrchestrator : IWorkloadsSyvoVelCollectionOrchestrator
    {
        /// <summary>
        /// This is the dictionary key, and later the file name, for the metadata entry. If the
        /// config data already held this key, Dictionary.Add would throw an ArgumentException.
        /// </summary>
        private const string MetadataFilename = "metadata";
        private readonly ITrace _logger;
        private readonly ISqlSyvoVelConfigCollection _sqlConfigCollection;
        private readonly IMetadataCollection _metadataCollection;
        private readonly ISqlSyvoVelPerformanceCollection _sqlPerformanceCollection;

        public WorkloadsSyvoVelCollectionOrchestrator(
            ITrace logger,
            ISqlSyvoVelConfigCollection sqlConfigCollection,
            IMetadataCollection metadataCollection,
            ISqlSyvoVelPerformanceCollection sqlPerformanceCollection)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(sqlConfigCollection, nameof(sqlConfigCollection));
            Enforce.NotNull(metadataCollection, nameof(metadataCollection));
            Enforce.NotNull(sqlPerformanceCollection, nameof(sqlPerformanceCollection));
            
            _logger = logger;
            _sqlConfigCollection = sqlConfigCollection;
            _metadataCollection = metadataCollection;
            _sqlPerformanceCollection = sqlPerformanceCollection;
        }

        /// <summary>
        /// A config-only run passes no performance paths, so its manifest holds only the JSON
        /// config and metadata files.
        /// </summary>
        public async Task<BlockingCollection<IManifestEntry>> RunConfigCollection(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options, CancellationToken cancellationToken)
        {
            ValidateConfigCollectionInputParameters(assetAdaptor, options);

            var manifestModel = new SqlServerManifestModel(await GetConfigAndMetadataFiles(options, cancellationToken));

            return await CreateManifestEntries(manifestModel, assetAdaptor);
        }

        private async Task<Dictionary<string, object>> GetConfigAndMetadataFiles(SqlSyvoVelGatherOptions options, CancellationToken cancellationToken)
        {
            // Task.Run unwraps the async delegate, so awaiting it yields the dictionary itself. A
            // token that is already cancelled stops the work from starting.
            var files = await Task.Run(() => _sqlConfigCollection.ReadSqlConfigDataAsync(options.InstanceName, cancellationToken), cancellationToken);
            files.Add(MetadataFilename, _metadataCollection.GetJsonMetadata(options));
            return files;
        }

        private static void ValidateConfigCollectionInputParameters(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options)
        {
            Enforce.NotNull(assetAdaptor, nameof(assetAdaptor));
            Enforce.NotNull(options, nameof(options));
            // Both public runs rely on this check, because InstanceName drives every WMI lookup
            // further down.
            Enforce.NotNullOrWhitespace(options.InstanceName, nameof(options.InstanceName));
        }

        public async Task<BlockingCollection<IManifestEntry>> RunPerformanceCollection(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options, CancellationToken cancellationToken)
        {
            ValidatePerformanceCollectionInputParameters(assetAdaptor, options);
            // Directory.CreateDirectory leaves an existing directory untouched. It runs before any
            // collection, so a bad path fails early.
            Directory.CreateDirectory(options.PerformanceFilesOutputDirectory);

            var configData = await GetConfigAndMetadataFiles(options, cancellationToken);
            IList<string> performanceFilePaths = new List<string>();
            // For Express editions the list stays empty, and the manifest then carries only the
            // config files.
            if (!IsExpressEdition(configData))
            {
                performanceFilePaths = await _sqlPerformanceCollection.ReadSqlPerformanceDataAsync(options, cancellationToken);
            }
            var manifestModel = new SqlServerManifestModel(configData, performanceFilePaths);
            return await CreateManifestEntries(manifestModel, assetAdaptor);
        }

        private bool IsExpressEdition(Dictionary<string, object> configData)
        {
            // Reads the "summary" entry back as a SqlServerConfigurationModel and checks its
            // Edition case-insensitively. For example, "Express Edition (64-bit)" becomes "express
            // edition (64-bit)", which counts as Express.
            configData.TryGetValue("summary", out var summaryData);
            var summary = summaryData as SqlServerConfigurationModel;
            return summary.Edition.ToLower().Contains("express");
        }

        private void ValidatePerformanceCollectionInputParameters(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options)
        {
            ValidateConfigCollectionInputParameters(assetAdaptor, options);
            // Performance runs need everything a config run needs, plus a non-blank output
            // directory.
            Enforce.NotNullOrWhitespace(options.PerformanceFilesOutputDirectory, nameof(options.PerformanceFilesOutputDirectory));
        }

        private async Task<BlockingCollection<IManifestEntry>> CreateManifestEntries(SqlServerManifestModel manifestModel, IAssetAdaptor assetAdaptor)
        {
            // CompleteAdding is called only after every entry is added, so a consumer enumerating
            // the collection stops once it is drained instead of waiting for more.
            var manifest = new BlockingCollection<IManifestEntry>();
            await AddTempFilesToManifest(manifestModel, assetAdaptor, manifest);
            manifest.CompleteAdding();
            return manifest;
        }

        private async Task AddTempFilesToManifest(SqlServerManifestModel manifestModel, IAssetAdaptor assetAdaptor, BlockingCollection<IManifestEntry> manifest)
        {
            // Performance files go into the manifest ahead of the config files.
            AddPerformanceFiles(manifestModel.PerformanceFilePaths, assetAdaptor, manifest);
            await AddConfigFiles(manifestModel.JsonConfigFiles, assetAdaptor, manifest);
        }

        private void AddPerformanceFiles(IList<string> performanceFilePaths,
            IAssetAdaptor assetAdaptor,
            BlockingCollection<IManifestEntry> manifest)
        {
            foreach (var file in performanceFilePaths)
            {
                try
                {
                    // LocalFile points at a path the performance collector already wrote. Nothing
                    // is copied here.
                    manifest.Add(new LocalFile(assetAdaptor, file, EntryDataTypes.Json) {TargetFolder = "performance"});
                }
                catch (Exception e)
                {
                    // The failure is logged and then rethrown, so the remaining files are not
                    // added.
                    _logger.Error(WorkloadsCollectionUtility.GetLogMessagePrefix("CreateManifestEntries", nameof(ISqlSyvoVelConfigCollection)) + " - Unhandled exception - ", e);
                    throw;
                }
            }
        }

        private async Task AddConfigFiles(Dictionary<string, object> jsonConfigFiles, IAssetAdaptor assetAdaptor,
            BlockingCollection<IManifestEntry> manifest)
        {
            foreach (var item in jsonConfigFiles)
            {
                // Each file is named after its dictionary key plus the shared extension, such as
                // "summary" or "metadata".
                var summaryFile = new TempFile(assetAdaptor, $"{item.Key}.{WorkloadsCollectionUtility.FileExtension}", EntryDataTypes.Json);
                try
                {
                    var fileCopyTask = CopyStreamToTempFile(JsonConvert.SerializeObject(item.Value, Formatting.Indented), summaryFile);
                    // WhenAny does not throw for a faulted copy. Reading Result afterwards does,
                    // as an AggregateException, which the catch below logs and rethrows.
                    await Task.WhenAny(new[] {fileCopyTask});
                    manifest.Add(fileCopyTask.Result);
                }
                catch (Exception e)
                {
                    _logger.Error(WorkloadsCollectionUtility.GetLogMessagePrefix("CreateManifestEntries", nameof(ISqlSyvoVelConfigCollection)) + " - Unhandled exception - ", e);
                    throw;
                }
            }
        }

        private static async Task<TempFile> CopyStreamToTempFile(string summaryJson, TempFile temporaryFile)
        {
            // The JSON is encoded as UTF-8 and copied into the temp file's content stream. Both
            // streams are disposed before the TempFile is returned as a manifest entry.
            using (var dataStream = new MemoryStream(Encoding.UTF8.GetBytes(summaryJson)))
            using (var target = await temporaryFile.GetContentAsStreamAsync())
            {
                await dataStream.CopyToAsync(target);
            }

            return temporaryFile;
        }
    }
}
