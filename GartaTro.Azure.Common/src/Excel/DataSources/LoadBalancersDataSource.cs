/*
 * Turns the Azure resource snapshot into spreadsheet rows. Each row pairs a load balancer backend
 * pool with one virtual machine in it, either a standalone VM or a scale set instance. GetRows
 * first gathers every backend pool id. Two filter helpers then each build a lookup from pool id to
 * VM ids, plus a dictionary of the matching VMs. GetRows walks the load balancers and their pools,
 * and for each pool the two Get helpers read those lookups and call BuildLoadBalancerRow. Nothing
 * is kept between calls.
 */
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    using System.Collections.Generic;
    using System.Linq;

    using Models;

    using Interfaces;

    ///<inheritdoc/>
    public class LoadBalancersDataSource : ISheetDataSource<LoadBalancer>
    {
        ///<inheritdoc/>
        public IList<LoadBalancer> GetRows(AzureRoot azureRoot)
        {
            var rows = new List<LoadBalancer>();

            // When there are no load balancers, or none of them has a backend pool, an empty list
            // is returned without reading the other resources.
            if (!azureRoot.Resources.LoadBalancers.Any())
            {
                return rows;
            }

            // This is a deferred query, so it runs again each time it is enumerated: once by the
            // Any check and once by each Intersect in the filter helpers.
            var loadBalancerBackendPoolIds = azureRoot.Resources.LoadBalancers
                .SelectMany(loadBalancer => loadBalancer.BackendAddressPools)
                .Select(pool => pool.Id);

            if (!loadBalancerBackendPoolIds.Any())
            {
                return rows;
            }

            var (virtualMachinePools, virtualMachines) = FilterVirtualMachines(loadBalancerBackendPoolIds, azureRoot);
            var (scaleSetVirutalMachinePools, scaleSetVirtualMachines) = FilterVirtualMachineScaleSets(
                loadBalancerBackendPoolIds, azureRoot);

            // Maps each public IP resource id to its address string. ToDictionary throws if two
            // entries share an id.
            var virtualMachinesPublicIp = azureRoot.Resources.PublicIPAddresses.ToDictionary(k => k.Id, v => v.Address);

            // Rows are ordered by load balancer name, then pool name. Within a pool, standalone VM
            // rows come before scale set rows, and each group follows lookup order.
            foreach (var loadBalancer in azureRoot.Resources.LoadBalancers.OrderBy(lb => lb.Name))
            {
                var loadBalancerPools = loadBalancer.BackendAddressPools.OrderBy(p => p.Name);
                var configs = loadBalancer.FrontendIpConfigurations;
                // Only the first frontend configuration is read. A missing configuration list,
                // configuration or public IP gives null, but a non-null id that is absent from the
                // dictionary makes the indexer throw.
                var lbPublicIpId = configs?.FirstOrDefault()?.PublicIpAddress?.Id;
                var loadBalancerPublicIp = lbPublicIpId != null ? virtualMachinesPublicIp[lbPublicIpId] : null;

                // A pool with no VMs in either lookup adds no rows, because a lookup returns an
                // empty sequence for an unknown key.
                foreach (var pool in loadBalancerPools)
                {
                    var vmLoadBalancers = GetVirtualMachineLoadBalancers(
                        loadBalancer,
                        pool,
                        loadBalancerPublicIp,
                        virtualMachinePools,
                        virtualMachines);
                    rows.AddRange(vmLoadBalancers);

                    var scaleSetVmLoadBalancers = GetScaleSetVirtualMachineLoadBalancers(
                        loadBalancer,
                        pool,
                        loadBalancerPublicIp,
                        scaleSetVirutalMachinePools,
                        scaleSetVirtualMachines);
                    rows.AddRange(scaleSetVmLoadBalancers);
                }
            }

            return rows;
        }

        /// <summary>
        /// Takes network interfaces that are attached to a VM and have an IP configuration
        /// referencing at least one known pool. Returns a lookup from pool id to VM id, plus those
        /// VMs keyed by lower-cased id. Lookup values keep their original casing, so callers must
        /// lower-case them before indexing the dictionary. Every pool on a matching interface's
        /// configurations is recorded, including pools outside the known set.
        /// </summary>
        private (ILookup<string, string> LoadBalancerPoolVirtualMachineIdDictionary,
        Dictionary<string, AzureVirtualMachine> VirtualMachines) FilterVirtualMachines(
            IEnumerable<string> loadBalancerBackendPoolIds,
            AzureRoot azureRoot)
            {
                var virtualMachinesWithlbBackendPool = azureRoot.Resources.NetworkInterfaces
                .Where(networkInterface => networkInterface.VirtualMachine != null &&
                    networkInterface.IpConfiguration.Any(ipConfig =>
                        ipConfig.LoadBalancerBackendAddressPools != null &&
                        ipConfig.LoadBalancerBackendAddressPools
                            .Select(configPool => configPool.Id).Intersect(loadBalancerBackendPoolIds).Any()))
                .Select(networkInterface => new { vmId = networkInterface.VirtualMachine.Id, ipConfigs = networkInterface.IpConfiguration.Where(conf => conf.LoadBalancerBackendAddressPools != null).ToList() });

                var virtualMachineIds = virtualMachinesWithlbBackendPool.Select(config => config.vmId);
                // This is null when the snapshot has no VM list. VM ids are matched ignoring case,
                // and ToDictionary throws if two matched VMs have ids that differ only in letter
                // case.
                var virtualMachines = azureRoot.Resources.VirtualMachines?
                .Where(virtualMachine => virtualMachineIds.Any(id => id.Equals(virtualMachine.Id, System.StringComparison.OrdinalIgnoreCase)))
                .ToDictionary(k => k.Id.ToLower());

                // Dropping interfaces whose VM is not in the dictionary keeps every lookup value
                // resolvable later. For example, VM id "/Sub/VM1" is kept only if the key
                // "/sub/vm1" exists. A VM that reaches the same pool through two interfaces or
                // configurations is listed twice under that pool and so gets two rows.
                var virtualMachineLoadBalancerPools = virtualMachinesWithlbBackendPool
                    .Where(v => virtualMachines != null && virtualMachines.ContainsKey(v.vmId.ToLower()))
                    .SelectMany(o => o.ipConfigs.Select(con => new { vmId = o.vmId, pools = con.LoadBalancerBackendAddressPools }))
                    .SelectMany(z => z.pools.Select(p => new { poolId = p.Id, vmId = z.vmId }));

                // Lookup keys compare pool ids with the default comparer, which is case-sensitive.
                var loadBalancerPoolVirtualMachineIdDictionary = virtualMachineLoadBalancerPools.ToLookup(
                    k => k.poolId,
                    v => v.vmId);

            return (loadBalancerPoolVirtualMachineIdDictionary, virtualMachines);
        }

        /// <summary>
        /// Has the same output shape as FilterVirtualMachines, but for scale set instances. A scale
        /// set qualifies if any of its instances has an IP configuration in a known pool. Then
        /// every instance in that set that has network interface configurations is taken, whether
        /// it matched or not. Ids here are compared and used as keys exactly as they are, with no
        /// lower-casing.
        /// </summary>
        private (ILookup<string, string> ScaleSetVirutalMachinePools,
        Dictionary<string, AzureVirtualMachine> ScaleSetVirtualMachines) FilterVirtualMachineScaleSets(
            IEnumerable<string> loadBalancerBackendPoolIds,
            AzureRoot azureRoot)
        {
            var virtualMachineScaleSetsWithlbBackendPool = azureRoot.Resources.VirtualMachineScaleSets
                .Where(vmScaleSet => vmScaleSet.VirtualMachines.Any(
                    scaleSetVm => scaleSetVm.NetworkProfileConfiguration != null &&
                        scaleSetVm.NetworkProfileConfiguration.NetworkInterfaceConfigurations != null &&
                        scaleSetVm.NetworkProfileConfiguration.NetworkInterfaceConfigurations.Any(
                            networkInterfaceConfig => networkInterfaceConfig.IpConfigurations != null &&
                            networkInterfaceConfig.IpConfigurations.Any(
                                interfaceIpConfig => interfaceIpConfig.LoadBalancerBackendAddressPools != null &&
                                    interfaceIpConfig.LoadBalancerBackendAddressPools
                                        .Select(loadBalancerPool => loadBalancerPool.Id).Intersect(loadBalancerBackendPoolIds).Any()))))
                .SelectMany(scaleSet => scaleSet.VirtualMachines)
                .Where(vm => vm.NetworkProfileConfiguration?.NetworkInterfaceConfigurations != null)
                .Select(vm => new { vmId = vm.Id, networkInterfaceConfigurations = vm.NetworkProfileConfiguration.NetworkInterfaceConfigurations});

            // Flattens each instance, its interface configurations, their IP configurations and
            // their pools into (poolId, vmId) pairs, skipping any level that is null.
            var virtualMachineScaleSetVmLoadBalancerPools = virtualMachineScaleSetsWithlbBackendPool
                .SelectMany(x => x.networkInterfaceConfigurations
                    .Where(conf => conf.IpConfigurations != null)
                    .Select(conf => new { vmId = x.vmId, ipConfigurations = conf.IpConfigurations }))
                .SelectMany(y => y.ipConfigurations.Where(conf => conf.LoadBalancerBackendAddressPools != null)
                    .Select(o => new { vmId = y.vmId, loadBalancerBackendAddressPools = o.LoadBalancerBackendAddressPools }))
                .SelectMany(o => o.loadBalancerBackendAddressPools.Select(pool => new { poolId = pool.Id, vmId = o.vmId }));

            var virtualMachineScaleSetVmLoadBalancerPoolDictionary = virtualMachineScaleSetVmLoadBalancerPools
                .ToLookup(k => k.poolId, v => v.vmId);

            var scaleSetVirtualMachineIds = virtualMachineScaleSetsWithlbBackendPool.Select(scaleSetConfig => scaleSetConfig.vmId);
            // Looks through the instances of all scale sets for the collected ids. ToDictionary
            // throws if two instances share an id.
            var scaleSetVirtualMachines = azureRoot.Resources.VirtualMachineScaleSets?
                .SelectMany(vmScaleSet => vmScaleSet.VirtualMachines)
                .Where(virtualMachine => scaleSetVirtualMachineIds.Contains(virtualMachine.Id))
                .ToDictionary(k => k.Id);

            return (virtualMachineScaleSetVmLoadBalancerPoolDictionary, scaleSetVirtualMachines);
        }

        /// <summary>
        /// Builds one row for each VM id listed under this pool in the standalone lookup, with the
        /// scale set flag set to "No".
        /// </summary>
        private IList<LoadBalancer> GetVirtualMachineLoadBalancers(
            global::GartaTro.Azure.Common.Models.LoadBalancer loadBalancer,
            BackendAddressPool backendPool,
            string publicIp,
            ILookup<string, string> virtualMachinePools,
            Dictionary<string, AzureVirtualMachine> virtualMachines)
        {
            var loadBalancers = new List<LoadBalancer>();

            foreach (var virtualMachinePoolId in virtualMachinePools[backendPool.Id])
            {
                // Ids are lower-cased to match the dictionary keys, and the filter step guarantees
                // each one is present. When the VM list was null, the lookup is empty, so the null
                // dictionary is never indexed.
                var virtualMachine = virtualMachines[virtualMachinePoolId.ToLower()];
                var loadBalancerWithVm = BuildLoadBalancerRow(
                    loadBalancer,
                    backendPool,
                    virtualMachine,
                    publicIp,
                    "No");

                loadBalancers.Add(loadBalancerWithVm);
            }

            return loadBalancers;
        }

        /// <summary>
        /// Works like the standalone case but for scale set instances, with the flag set to "Yes".
        /// Ids index the dictionary exactly as stored.
        /// </summary>
        private IList<LoadBalancer> GetScaleSetVirtualMachineLoadBalancers(
            global::GartaTro.Azure.Common.Models.LoadBalancer loadBalancer,
            BackendAddressPool backendPool,
            string publicIp,
            ILookup<string, string> scaleSetVirutalMachinePools,
            Dictionary<string, AzureVirtualMachine> scaleSetVirtualMachines)
        {
            var loadBalancers = new List<LoadBalancer>();

            foreach (var virtualMachinePoolId in scaleSetVirutalMachinePools[backendPool.Id])
            {
                var virtualMachine = scaleSetVirtualMachines[virtualMachinePoolId];
                var loadBalancerWithVm = BuildLoadBalancerRow(
                    loadBalancer,
                    backendPool,
                    virtualMachine,
                    publicIp,
                    "Yes");

                loadBalancers.Add(loadBalancerWithVm);
            }

            return loadBalancers;
        }

        private LoadBalancer BuildLoadBalancerRow(
            global::GartaTro.Azure.Common.Models.LoadBalancer loadBalancer,
            BackendAddressPool backendPool,
            AzureVirtualMachine virtualMachine,
            string publicIp,
            string isAttachedToScaleSetVm)
        {
            // VmState is the DisplayStatus of the first status whose code starts with
            // "PowerState", ignoring case. It is null if the instance view, the statuses or such a
            // status is missing. PublicId gets the frontend address string passed in, not a
            // resource id.
            return new LoadBalancer
            {
                VmName = virtualMachine.Name,
                VmId = virtualMachine.Id,
                VmState = virtualMachine.InstanceView?.Statuses?.FirstOrDefault(s => s.Code.StartsWith("PowerState", System.StringComparison.OrdinalIgnoreCase))?.DisplayStatus,
                LoadBalancerName = loadBalancer.Name,
                LoadBalancerId = loadBalancer.Id,
                SkuName = loadBalancer.Sku.Name,
                Location = loadBalancer.Location,
                BackendPoolName = backendPool.Name,
                BackendPoolId = backendPool.Id,
                PublicId = publicIp,
                AttachedToScaleSetVm = isAttachedToScaleSetVm
            };
        }
    }
}
