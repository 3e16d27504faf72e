/*
 * Gathers the collected resource lists; each list is null if its key is absent, and Databases is
 * one grouped object rather than a list. Records refer to each other by Id, for example an
 * interface pointing to its VM.
 */
using System.Collections.Generic;

namespace GartaTro.Azure.Common.Models
{
    public class Resources
    {
	    public IList<AzureVirtualMachine> VirtualMachines { get; set; }
	    
	    public IList<AzureDisk> Disks { get; set; }

        public IList<AzureVirtualMachineScaleSet> VirtualMachineScaleSets { get; set; }
        
        public IList<NetworkInterface> NetworkInterfaces { get; set; }
        
        public IList<VirtualNetwork> VirtualNetworks { get; set; }
        
        public IList<AvailabiltySet> AvailabilitySets { get; set; }
        
        public IList<PublicIpAddress> PublicIPAddresses { get; set; }
        
        public IList<LoadBalancer> LoadBalancers { get; set; }

        public DatabasesAndServers Databases { get; set; }
        
        public IList<StorageAccount> StorageAccounts { get; set; }
    }
}
