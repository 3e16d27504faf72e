/*
 * Turns the JSON texts produced by the SQL config collection into manifest entries.
 * RunConfigCollection first awaits the collection, then adds a metadata document. It writes each
 * text, UTF-8 encoded, into its own TempFile created against the asset adaptor. Every finished
 * file goes into a BlockingCollection that is marked complete before it is returned, so consumers
 * receive a closed, fully filled collection.
 */
using Collector.Common.Interfaces;
using Collector.Next;
using Collector.Next.Interfaces;
using Collector.Next.Manifest;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    internal class WorkloadsCollectionOrchestrator: IWorkloadsCollectionOrchestrator
    {
        private readonly ISqlConfigCollection _configCollection;
        private readonly ITrace _logger;

        public WorkloadsCollectionOrchestrator(ITrace logger,
            ISqlConfigCollection configCollection)
        {
            logger.NotNull(nameof(logger));
            configCollection.NotNull(nameof(configCollection));
            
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
            var configManifest = new BlockingCollection<IManifestEntry>();
            // This mutates the dictionary it was given, and Add throws if a "metadata" key is
            // already present. The metadata always says there is no parent and carries an empty
            // server UUID.
            jsonFiles.Add("metadata", JsonConvert.SerializeObject(new MetadataModel(){HasParentCollection = false, ServerUuid = Guid.Empty}));

            foreach (var keyValue in jsonFiles)
            {
                // The name is the key plus the utility's extensions; for example, summary becomes
                // summary.json.gz.
                var temporaryFile = new TempFile(assetAdaptor, $"{keyValue.Key}.{WorkloadsCollectionUtility.FileExtension}.{WorkloadsCollectionUtility.CompressedFileExtension}", 
                    WorkloadsCollectionUtility.JsonMimeFileType, 
                    WorkloadsCollectionUtility.FileEncoding, 
                    WorkloadsCollectionUtility.FileFormat,
                    true);
                try
                {
                    var fileCopyTask = CopyStreamToTempFile(keyValue.Value, temporaryFile);
                    // Awaiting WhenAny on a single task waits for it without throwing. A failed
                    // copy therefore surfaces at Result as an AggregateException, which the catch
                    // logs and rethrows.
                    await Task.WhenAny(fileCopyTask);

                    configManifest.Add(fileCopyTask.Result);
                }
                catch (Exception ex)
                {
                    _logger.Error(WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(CreateManifestEntries), nameof(SqlConfigCollection)) + " - Unhandled exception - ", ex);
                    throw;
                }
            }
            // CompleteAdding lets consumers enumerating the collection stop after the last entry
            // instead of blocking.
            configManifest.CompleteAdding();
            return configManifest;
        }
        private static async Task<TempFile> CopyStreamToTempFile(string summaryJson, TempFile temporaryFile)
        {
            // The output stream is disposed before the TempFile is returned, so all bytes have
            // been handed to it by the time its entry is added.
            using (var dataStream = new MemoryStream(Encoding.UTF8.GetBytes(summaryJson)))
                using (var outputStream = await temporaryFile.GetContentAsStreamAsync())
                    await dataStream.CopyToAsync(outputStream);

            return temporaryFile;
        }
    }
}
