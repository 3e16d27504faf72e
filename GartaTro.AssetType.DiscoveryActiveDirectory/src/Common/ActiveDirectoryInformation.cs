/*
 * Groups three values: the input AD path, the domain root ADsPath, and organizational unit names.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.DiscoveryActiveDirectory.Common
{
	public class ActiveDirectoryInformation
	{
		public string InputAdPath { get; set; }
		public string DomainRootADsPath { get; set; }
		public IEnumerable<string> OrganizationalUnits { get; set; }
	}
}
