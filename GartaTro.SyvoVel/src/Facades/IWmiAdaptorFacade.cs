/*
 * WMI access in two steps. CreateWmiAdaptor builds an IAssetAdaptor for a target server from a
 * username and SecureString password. GetWmiInformation takes that adaptor and returns its
 * WmiInformation. In both, progress reporting is optional.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.SyvoVel.Facades
{
    public interface IWmiAdaptorFacade
    {
        Task<IAssetAdaptor> CreateWmiAdaptor(
            string targetServer, 
            string username, 
            SecureString password, 
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progressReport = null);

        Task<WmiInformation> GetWmiInformation(
            IAssetAdaptor adaptor, 
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progressReport = null);
    }
}
