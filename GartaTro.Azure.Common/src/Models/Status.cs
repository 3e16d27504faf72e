/*
 * Per-category collection status held as nine string-to-string dictionaries, in the same order as
 * the CollectionStatus columns; each dictionary is null if its key is absent from the input.
 */
using System.Collections.Generic;

namespace GartaTro.Azure.Common.Models
{
	public class Status
	{
		public Dictionary<string, string> VirtualMachines { get; set; }
		public Dictionary<string, string> Disks { get; set; }
		public Dictionary<string, string> LoadBalancers { get; set; }
		public Dictionary<string, string> NetworkInterfaces { get; set; }
		public Dictionary<string, string> VirtualNetworks { get; set; }
		public Dictionary<string, string> VirtualMachineScaleSets { get; set; }
		public Dictionary<string, string> AvailabilitySets { get; set; }
		public Dictionary<string, string> StorageAccounts { get; set; }
		public Dictionary<string, string> Databases { get; set; }
	}
}
