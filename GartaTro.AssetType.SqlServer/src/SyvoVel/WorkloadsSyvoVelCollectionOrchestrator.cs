/*
 * Turns collected SQL Server data into a finished BlockingCollection of manifest entries. Both
 * runs read the configuration data as a dictionary and add a metadata entry under a fixed key.
 * Each dictionary entry is then serialized to an indented JSON temp file. The performance run also
 * creates the output directory and reads the configuration too. It collects performance files only
 * when the summary's edition is not Express, and adds them as local files under a "performance"
 * folder ahead of the config files. CompleteAdding is called before the collection is returned, so
 * consumers see a closed, fully filled manifest.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.AssetType.SqlServer.SyvoVel.Interfaces;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;

namespace GartaTro.AssetType.SqlServer.SyvoVel
{
    public class WorkloadsSyvoVelCollectionOrchestrator : IWorkloadsSyvoVelCollectionOrchestrator
    {
        /// <summary>
        /// Dictionary key for the metadata entry; it becomes the file name "metadata" plus the
        /// shared extension.
        /// </summary>
        private const string MetadataFilename = "metadata";
        private readonly ITrace _logger;
        private readonly ISqlSyvoVelConfigCollection _sqlConfigCollection;
        private readonly IMetadataCollection _metadataCollection;
        private readonly ISqlSyvoVelPerformanceCollection _sqlPerformanceCollection;

        public WorkloadsSyvoVelCollectionOrchestrator(ITrace logger, ISqlSyvoVelConfigCollection sqlConfigCollection, IMetadataCollection metadataCollection, ISqlSyvoVelPerformanceCollection sqlPerformanceCollection)
        {
            Enforce.NotNull(logger, "logger");
            Enforce.NotNull(sqlConfigCollection, "sqlConfigCollection");
            Enforce.NotNull(metadataCollection, "metadataCollection");
            Enforce.NotNull(sqlPerformanceCollection, "sqlPerformanceCollection");
            _logger = logger;

            _sqlConfigCollection = sqlConfigCollection;
            _metadataCollection = metadataCollection;
            _sqlPerformanceCollection = sqlPerformanceCollection;
        }

        public async Task<BlockingCollection<IManifestEntry>> RunConfigCollection(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options, CancellationToken cancellationToken)
        {
            ValidateConfigCollectionInputParameters(assetAdaptor, options);
            // Only configuration data goes into the model here, so the config run produces no
            // performance entries.
            var manifestModel = new SqlServerManifestModel(await GetConfigAndMetadataFiles(options, cancellationToken));

            return await CreateManifestEntries(manifestModel, assetAdaptor);
        }

        private async Task<Dictionary<string, object>> GetConfigAndMetadataFiles(SqlSyvoVelGatherOptions options, CancellationToken cancellationToken)
        {
            // Task.Run moves the read onto the thread pool. Its token only stops the task from
            // starting, while the same token also reaches the reader.
            var configData = await Task.Run(() => _sqlConfigCollection.ReadSqlConfigDataAsync(options.InstanceName, cancellationToken), cancellationToken);
            // Dictionary.Add throws ArgumentException if the configuration data already contains a
            // "metadata" key.
            configData.Add(MetadataFilename, _metadataCollection.GetJsonMetadata(options));

            return configData;
        }

        private static void ValidateConfigCollectionInputParameters(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options)
        {
            Enforce.NotNull(assetAdaptor, "assetAdaptor");
            Enforce.NotNull(options, "options");
            Enforce.NotNullOrWhitespace(options.InstanceName, "InstanceName");
        }

        public async Task<BlockingCollection<IManifestEntry>> RunPerformanceCollection(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options, CancellationToken cancellationToken)
        {
            ValidatePerformanceCollectionInputParameters(assetAdaptor, options);
            // Creates the output directory, or leaves an existing one as it is, before any data is
            // read.
            Directory.CreateDirectory(options.PerformanceFilesOutputDirectory);

            // Configuration is read again in the performance run, both for the edition check and
            // to include config files in the same manifest.
            var configData = await GetConfigAndMetadataFiles(options, cancellationToken);
            // Starts empty, so an Express instance yields a manifest with config files only.
            IList<string> performanceFiles = new List<string>();
            
            if (!IsExpressEdition(configData))
            {
                performanceFiles = await _sqlPerformanceCollection.ReadSqlPerformanceDataAsync(options, cancellationToken);
            }

            var manifestModel = new SqlServerManifestModel(configData, performanceFiles);

            return await CreateManifestEntries(manifestModel, assetAdaptor);
        }

        private bool IsExpressEdition(Dictionary<string, object> configData)
        {
            // Reads the "summary" entry. If that entry is missing, is not a
            // SqlServerConfigurationModel, or has a null Edition, the next line throws
            // NullReferenceException.
            configData.TryGetValue("summary", out var value);
            // Matching ignores case, so any edition text containing "express" anywhere counts.
            return (value as SqlServerConfigurationModel).Edition.ToLower().Contains("express");
        }

        private void ValidatePerformanceCollectionInputParameters(IAssetAdaptor assetAdaptor, SqlSyvoVelGatherOptions options)
        {
            ValidateConfigCollectionInputParameters(assetAdaptor, options);
            Enforce.NotNullOrWhitespace(options.PerformanceFilesOutputDirectory, "PerformanceFilesOutputDirectory");
        }

        private async Task<BlockingCollection<IManifestEntry>> CreateManifestEntries(SqlServerManifestModel manifestModel, IAssetAdaptor assetAdaptor)
        {
            // A new collection is made for each run, so runs never share entries.
            var manifest = new BlockingCollection<IManifestEntry>();
            
            await AddTempFilesToManifest(manifestModel, assetAdaptor, manifest);
            
            // Marks the collection finished, so consuming enumerations end after the last entry
            // and any further Add throws.
            manifest.CompleteAdding();
            return manifest;
        }

        private async Task AddTempFilesToManifest(SqlServerManifestModel manifestModel, IAssetAdaptor assetAdaptor, BlockingCollection<IManifestEntry> manifest)
        {
            // Performance entries are added before config entries, which fixes their order in the
            // manifest.
            AddPerformanceFiles(manifestModel.PerformanceFilePaths, assetAdaptor, manifest);
            await AddConfigFiles(manifestModel.JsonConfigFiles, assetAdaptor, manifest);
        }

        private void AddPerformanceFiles(IList<string> performanceFilePaths, IAssetAdaptor assetAdaptor, BlockingCollection<IManifestEntry> manifest)
        {
            foreach (var performanceFilePath in performanceFilePaths)
            {
                try
                {
                    // Refers to the already written file at its path rather than copying it,
                    // placing it in the "performance" target folder.
                    manifest.Add(item: new LocalFile(sourceInstance: assetAdaptor, existingFilePath: performanceFilePath, dataType: EntryDataTypes.Json) { TargetFolder = "performance" });
                }
                catch (Exception e)
                {
                    // Logs with a prefix naming CreateManifestEntries, then rethrows the same
                    // exception with its stack intact.
                    _logger.Error(WorkloadsCollectionUtility.GetLogMessagePrefix(methodName: nameof(CreateManifestEntries), className: nameof(ISqlSyvoVelConfigCollection)) + " - Unhandled exception - ", e);
                    throw;
                }
            }
        }

        private async Task AddConfigFiles(Dictionary<string, object> jsonConfigFiles, IAssetAdaptor assetAdaptor, BlockingCollection<IManifestEntry> manifest)
        {
            foreach (var configFile in jsonConfigFiles)
            {
                // The file name comes from the dictionary key; for example "summary" becomes
                // "summary." plus the shared extension.
                var temporaryFile = new TempFile(sourceInstance: assetAdaptor,
                    fileName: $"{configFile.Key}.{WorkloadsCollectionUtility.FileExtension}",
                    dataType: EntryDataTypes.Json);
                try
                {
                    var fileCopyTask = CopyStreamToTempFile(summaryJson: JsonConvert.SerializeObject(value: configFile.Value, formatting: Formatting.Indented), temporaryFile: temporaryFile);

                    // WhenAny on a single task waits for it to finish without throwing. Result
                    // then rethrows any failure wrapped in AggregateException, which the catch
                    // below logs and rethrows.
                    await Task.WhenAny(fileCopyTask);
                    manifest.Add(item: fileCopyTask.Result);
                }
                catch (Exception e)
                {
                    _logger.Error(WorkloadsCollectionUtility.GetLogMessagePrefix(methodName:nameof(CreateManifestEntries), className:nameof(ISqlSyvoVelConfigCollection)) + " - Unhandled exception - ", e);
                    throw;
                }
            }
        }

        private static async Task<TempFile> CopyStreamToTempFile(string summaryJson, TempFile temporaryFile)
        {
            // The JSON is encoded as UTF-8 bytes. Both streams are disposed after the copy, so the
            // temp file's stream is closed before the TempFile is returned.
            using (var dataStream = new MemoryStream(buffer: Encoding.UTF8.GetBytes(s: summaryJson)))
            using (var target = await temporaryFile.GetContentAsStreamAsync())
            // Using CopyToAsync vs CopyTo because of 'The asynchronous version of the method is generally preferred.'
            // https://docs.microsoft.com/en-us/dotnet/api/system.io.memorystream.copyto?redirectedfrom=MSDN#System_IO_MemoryStream_CopyTo_System_IO_Stream_
            // ReSharper disable once MethodHasAsyncOverload
            {
                await dataStream.CopyToAsync(target);
            }

            return temporaryFile;
        }
    }
}
