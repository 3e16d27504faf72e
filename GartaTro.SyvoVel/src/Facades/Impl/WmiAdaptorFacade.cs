/*
 * Opens a WMI asset connection through the collector session and queries that connection for
 * WmiInformation. CreateWmiAdaptor packs the host and credentials into a WmiConfig and hands it to
 * the session. GetWmiInformation then runs the typed query on the returned adaptor, so an adaptor
 * from the first method is the expected input to the second.
 */
using GartaTro.AssetType.Wmi.Configuration;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Facades.Impl
{
    public class WmiAdaptorFacade : IWmiAdaptorFacade
    {
        private readonly ICollectorSession _collectorSession;

        public WmiAdaptorFacade(ICollectorSession collectorSession)
        {
            _collectorSession = collectorSession;
        }

        public async Task<IAssetAdaptor> CreateWmiAdaptor(
            string targetServer,
            string username,
            SecureString password,
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progressReport = null)
        {
            // The target host, user name and SecureString password are the only settings placed on
            // the config; everything else keeps the WmiConfig defaults.
            var wmiConfig = new WmiConfig
            {
                Host = targetServer,
                User = username,
                Password = password
            };

            return await _collectorSession.MakeAssetConnectionAsync(
                wmiConfig,
                progressReport,
                cancellationToken
            );
        }

        public async Task<WmiInformation> GetWmiInformation(
            IAssetAdaptor adaptor,
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progressReport = null)
        {
            // The optional progress reporter is passed through as given, including null.
            return await adaptor.QueryAsync<WmiInformation>(progressReport, cancellationToken);
        }
    }
}
