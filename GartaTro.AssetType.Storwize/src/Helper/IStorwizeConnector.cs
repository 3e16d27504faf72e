/*
 * Contract for running one command on the array and for downloading one of its files as a
 * manifest entry.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.AssetType.Storwize.Helper
{
    public interface IStorwizeConnector
    {
        Task<string> RunCommand(string command, IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken, bool isOptional, uint commandTimeoutSecs = 30);

        Task<IManifestEntry> Download(string remoteFilePath, IAssetAdaptorInformation collector, IEntryDataType dataType,
            string targetFolder, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);
    }
}
