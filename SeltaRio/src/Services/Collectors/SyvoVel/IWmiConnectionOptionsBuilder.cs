/*
 * Turns a WmiCallbackEventModel for a WMI server into the WmiConnectionOptions used to connect to
 * it.
 */
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.SyvoVel.DomainObjects;
using System.Security;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public interface IWmiConnectionOptionsBuilder
    {
        WmiConnectionOptions GetWmiOptions(WmiCallbackEventModel wmiServer);
    }
}
