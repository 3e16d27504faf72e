using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.VirtualMachineScaleSets;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Compute.Fluent;
using Microsoft.Azure.Management.ResourceManager.Fluent.Core;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class VirtualMachineScaleSetsCollector : CollectorBase<IComputeManagementClient, VirtualMachineScaleSetsResponse>
    {
        public VirtualMachineScaleSetsCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateCompute())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.VirtualMachineScaleSets;

        protected override VirtualMachineScaleSetsResponse NewResponse() => new VirtualMachineScaleSetsResponse();

        protected override async Task CollectAsync(VirtualMachineScaleSetsResponse response, CancellationToken cancellationToken)
        {
            var scaleSets = await Client.VirtualMachineScaleSets.ListAllAsync(cancellationToken)
                                        .AllPagesAsync(link => Client.VirtualMachineScaleSets.ListAllNextAsync(link, cancellationToken))
                                        .ConfigureAwait(false);

            foreach (var scaleSetInner in scaleSets)
            {
                var scaleSet = new VirtualMachineScaleSet(scaleSetInner);
                scaleSet.VirtualMachines.AddRange(await Client.VirtualMachineScaleSetVMs.ListAsync(ResourceUtils.GroupFromResourceId(scaleSetInner.Id), scaleSetInner.Name, cancellationToken: cancellationToken)
                                                              .AllPagesAsync(link => Client.VirtualMachineScaleSetVMs.ListNextAsync(link, cancellationToken))
                                                              .ConfigureAwait(false));
                response.Items.Add(scaleSet);
            }
        }
    }
}
