/*
 * Exposes the shared SyvoVelConfig inside a NotifyObject wrapper. The setter replaces the
 * wrapper itself.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.SyvoVel.Shared
{
    public interface ISyvoVelConfigModel
    {
        NotifyObject<SyvoVelConfig> Configuration { get; set; }
    }
}
