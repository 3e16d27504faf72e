/*
 * Turns the collected configuration JSON into manifest entries. It gets the keyed JSON strings
 * from the config collection and adds a metadata document that has no parent server. Each string
 * is written, one at a time, into a temporary file owned by the asset adaptor, and the files are
 * returned as a completed BlockingCollection. The first failure is logged and rethrown, so a
 * partial collection is never returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;

namespace GartaTro.AssetType.SqlServer
{
    internal class WorkloadsCollectionOrchestrator : IWorkloadsCollectionOrchestrator
    {
        private readonly ISqlConfigCollection _configCollection;
        private readonly ITrace _logger;

        public WorkloadsCollectionOrchestrator(ITrace logger, ISqlConfigCollection configCollection)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(configCollection, nameof(configCollection));
            _logger = logger;
            _configCollection = configCollection;
        }

        public async Task<BlockingCollection<IManifestEntry>> RunConfigCollection(IAssetAdaptor assetAdaptor, IProgress<double> progress, CancellationToken cancellationToken)
        {
            var jsonFiles = await _configCollection.ReadSqlConfigDataAsync(progress, cancellationToken);

            return await CreateManifestEntries(jsonFiles, assetAdaptor);
        }

        private async Task<BlockingCollection<IManifestEntry>> CreateManifestEntries(Dictionary<string, string> jsonFiles, IAssetAdaptor assetAdaptor)
        {
            // Filled in full, then completed, before it is returned. A consumer therefore never
            // waits on producers.
            var configManifest = new BlockingCollection<IManifestEntry>();

            var emptyMetadata = new MetadataModel
            {
                HasParentCollection = false,
                ServerUuid = Guid.Empty
            };

            string emptyMetadataJson = JsonConvert.SerializeObject(emptyMetadata);

            // This modifies the dictionary returned by ReadSqlConfigDataAsync. Add throws
            // ArgumentException if a "metadata" key is already present.
            jsonFiles.Add("metadata", emptyMetadataJson);

            foreach (var file in jsonFiles)
            {
                // The file name is the key plus the utility extensions, so "summary" becomes
                // summary.json.gz.
                var temporaryFile = new TempFile(
                    assetAdaptor,
                    $"{file.Key}.{WorkloadsCollectionUtility.FileExtension}.{WorkloadsCollectionUtility.CompressedFileExtension}",
                    WorkloadsCollectionUtility.JsonMimeFileType,
                    WorkloadsCollectionUtility.FileEncoding,
                    WorkloadsCollectionUtility.FileFormat,
                    true
                );

                try
                {
                    var fileCopyTask = CopyStreamToTempFile(file.Value, temporaryFile);
                    // The copy task has finished once WhenAny returns, so reading Result does not
                    // block. A failed copy throws from Result wrapped in an AggregateException,
                    // which the catch below logs.
                    await Task.WhenAny(fileCopyTask);
                    configManifest.Add(fileCopyTask.Result);
                }
                catch (Exception ex)
                {
                    _logger.Error(WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(CreateManifestEntries), nameof(SqlConfigCollection)) + " - Unhandled exception - ", ex);
                    throw;
                }
            }

            // CompleteAdding marks the collection as finished, so GetConsumingEnumerable ends
            // after the last entry instead of blocking.
            configManifest.CompleteAdding();

            return configManifest;
        }

        private static async Task<TempFile> CopyStreamToTempFile(string summaryJson, TempFile temporaryFile)
        {
            // The JSON string is encoded as UTF-8 and copied into the stream the TempFile
            // provides. Both streams are disposed before the TempFile is returned.
            using (var dataStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(summaryJson)))
            {
                using (var target = await temporaryFile.GetContentAsStreamAsync())
                {
                    await dataStream.CopyToAsync(target);
                }
            }

            return temporaryFile;
        }

    }
}
