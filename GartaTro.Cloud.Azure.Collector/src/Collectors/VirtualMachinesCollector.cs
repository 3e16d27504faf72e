using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.VirtualMachines;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Azure.Management.Compute.Fluent;
using Microsoft.Azure.Management.Compute.Fluent.Models;
using Microsoft.Azure.Management.ResourceManager.Fluent.Core;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    public class VirtualMachinesCollector : CollectorBase<IComputeManagementClient, VirtualMachinesResponse>
    {
        public VirtualMachinesCollector(Config config, ILogger logger, IAzureClientFactory clientFactory)
            : base(config, logger, clientFactory, factory => factory.CreateCompute())
        {
        }

        public override ResourceGroup ResourceGroup => AzureResourceGroup.VirtualMachines;

        protected override VirtualMachinesResponse NewResponse() => new VirtualMachinesResponse();

        /// <summary>
        /// The list names each machine's size only and carries no power state, so each machine is
        /// read again with its instance view, and the sizes of each location it is in are read too.
        /// </summary>
        protected override async Task CollectAsync(VirtualMachinesResponse response, CancellationToken cancellationToken)
        {
            var listed = await Client.VirtualMachines.ListAllAsync(cancellationToken: cancellationToken)
                                     .AllPagesAsync(link => Client.VirtualMachines.ListAllNextAsync(link, cancellationToken))
                                     .ConfigureAwait(false);

            var virtualMachines = await Task.WhenAll(listed.Select(vm =>
                Client.VirtualMachines.GetAsync(ResourceUtils.GroupFromResourceId(vm.Id), vm.Name, InstanceViewTypes.InstanceView, cancellationToken))).ConfigureAwait(false);

            var sizesByLocation = new Dictionary<string, VirtualMachineSizeInner[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var location in virtualMachines.Select(vm => vm.Location).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                sizesByLocation[location] = (await Client.VirtualMachineSizes.ListAsync(location, cancellationToken).ConfigureAwait(false)).ToArray();
            }

            foreach (var vm in virtualMachines)
            {
                if (vm.HardwareProfile != null)
                {
                    var size = sizesByLocation[vm.Location].FirstOrDefault(s => string.Equals(s.Name, vm.HardwareProfile.VmSize?.Value, StringComparison.OrdinalIgnoreCase));
                    vm.HardwareProfile = new VirtualMachineHardwareProfile(vm.HardwareProfile.VmSize, size);
                }
                response.Items.Add(vm);
            }
        }
    }
}
