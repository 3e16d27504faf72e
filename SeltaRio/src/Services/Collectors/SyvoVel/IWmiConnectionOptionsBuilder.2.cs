/*
 * Turns a WMI callback event model into WMI connection options.
 */
using GartaTro.AssetType.SqlServer.Performance;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public interface IWmiConnectionOptionsBuilder
    {
        WmiConnectionOptions GetWmiOptions(WmiCallbackEventModel wmiServer);
    } 
}
