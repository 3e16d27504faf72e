using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.SyvoVel.Facades
{
    /// <summary>
    /// Opens SSH asset connections and queries the inventory of the host behind them.
    /// </summary>
    public interface ISshAdaptorFacade
    {
        Task<IAssetAdaptor> CreateSshAdaptor(SshConfig sshConfig, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        Task<SshInformation> GetSshInformation(IAssetAdaptor adaptor, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
    }
}
