/*
 * Two asynchronous steps that take the same inputs. GenerateSIOKIT and UploadSIOKIT each receive
 * the manifest entries, a progress reporter of double, a cancellation token and the SQL gather
 * options.
 */
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface IManifestConsumerHandler
    {
        Task GenerateSIOKIT(List<IManifestEntry> manifestEntries, IProgress<double> progress, CancellationToken cancellationToken, SqlSyvoVelGatherOptions connectOptions);
        Task UploadSIOKIT(List<IManifestEntry> manifestEntries, IProgress<double> progress, CancellationToken cancellationToken, SqlSyvoVelGatherOptions connectOptions);
    }
}
