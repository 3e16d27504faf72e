/*
 * Lists instance names reachable over a WMI connection. As an IEnumerable, the result may be
 * evaluated again on every enumeration.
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
