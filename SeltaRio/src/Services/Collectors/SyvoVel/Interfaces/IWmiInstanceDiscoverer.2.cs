/*
 * Returns the instance names found with the given WMI connection options.
 */
using GartaTro.AssetType.SqlServer.Performance;
using System.Collections.Generic;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface IWmiInstanceDiscoverer
    {
        IEnumerable<string> GetInstances(WmiConnectionOptions wmiConnectionOptions);
    }
}
