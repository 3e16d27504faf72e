/*
 * Keeps the list of discovered physical servers and passes report, discovery and cleanup requests
 * on to the inventory report and server controllers. AddLocalServer waits for the controller's
 * local server and then appends it to PhysicalServers, so each successful call grows the list by
 * one. ClearDiscoveryData empties the list and asks the controller to clear its temporary data.
 * CreateReport builds the author name from the configured display names and gives the report call
 * a token that cancels after 30 seconds.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.Controllers;
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery.Impl
{
    public class ServerDiscoveryModel : IServerDiscoveryModel
    {
        private readonly IInventoryReportController _inventoryReportController;
        private readonly IServerController _serverController;
        private readonly IMetaConfiguration _metaConfiguration;

        public ServerDiscoveryModel
        (
            IInventoryReportController inventoryReportController,
            IServerController serverController,
            IMetaConfiguration metaConfiguration
        )
        {
            _inventoryReportController = inventoryReportController;
            _serverController = serverController;
            _metaConfiguration = metaConfiguration;

            PhysicalServers = new ObservableCollection<Server>();
        }

        public ObservableCollection<Server> PhysicalServers { get; set; }

        public async Task CreateReport(string filepath)
        {
            // The source is disposed only after the awaited report call returns or throws, so the
            // token stays valid for the whole call.
            using var cancellationSource = new CancellationTokenSource(new System.TimeSpan(0, 0, 30));
            // First and last name joined by one space, e.g. "A" and "B" give "A B".
            var author = $"{_metaConfiguration.UserDisplayFirstName} {_metaConfiguration.UserDisplayLastName}";
            await _inventoryReportController.CreateReportAsync(filepath, author, cancellationSource.Token);
        }

        public async Task AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            var localServer = await _serverController.AddLocalServer(cancellationToken, progressReport);
            // Runs only after the await completes, so a cancelled or failing discovery leaves the
            // list unchanged.
            PhysicalServers.Add(localServer);
        }

        public void ClearDiscoveryData()
        {
            PhysicalServers.Clear();
            // The task returned by the controller is not awaited here, so clearing may still be
            // running when this method returns.
            _serverController.ClearTemporaryData(CancellationToken.None);
        }
    }
}
