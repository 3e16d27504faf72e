/*
 * Two asynchronous operations over the same manifest entries: generating a SIOKIT and uploading
 * one. Each reports progress as a double and takes a cancellation token. Each also receives the
 * SQL gather options for the connection.
 */
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToSIOKIT;
using SeltaRio.Utility;
using GartaTro.Consumer.Uploader;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Consumer.SaveToSIOKIT.Interfaces;
using DotNetPLog;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface IManifestConsumerHandler
    {
        Task GenerateSIOKIT(System.Collections.Generic.List<IManifestEntry> manifestEntries, System.IProgress<double> progress, CancellationToken cancellationToken, SqlSyvoVelGatherOptions connectOptions);
        Task UploadSIOKIT(System.Collections.Generic.List<IManifestEntry> manifestEntries, System.IProgress<double> progress, CancellationToken cancellationToken, SqlSyvoVelGatherOptions connectOptions);
    } 
}
