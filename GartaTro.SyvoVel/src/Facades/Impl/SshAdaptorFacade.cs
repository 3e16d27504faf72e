using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.SyvoVel.Facades.Impl
{
    /// <summary>
    /// Opens SSH asset connections through the shared collector session, as WmiAdaptorFacade does
    /// for WMI, and queries SshInformation from them.
    /// </summary>
    public class SshAdaptorFacade : ISshAdaptorFacade
    {
        private readonly ICollectorSession _collectorSession;

        public SshAdaptorFacade(ICollectorSession collectorSession)
        {
            _collectorSession = collectorSession;
        }

        public async Task<IAssetAdaptor> CreateSshAdaptor(SshConfig sshConfig, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            return await _collectorSession.MakeAssetConnectionAsync(sshConfig, progressReport, cancellationToken);
        }

        public async Task<SshInformation> GetSshInformation(IAssetAdaptor adaptor, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            return await adaptor.QueryAsync<SshInformation>(progressReport, cancellationToken);
        }
    }
}
