using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// The properties of the <see cref="RapidDiscoveryDevice"/> that the lambda expression will acquire
    /// the property via reflection to.
    /// </summary>
    public enum RapidDiscoveryFilterField
    {
        /// <summary>
        /// Member names are expected to match device property names, since the property is looked
        /// up by reflection.
        /// </summary>
        IpAddress,
        HostName,
        Status,
        OperatingSystem
    }
}
