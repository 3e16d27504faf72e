/*
 * Adds and removes instances from WMI callback events and exposes them as a concurrent dictionary
 * of gather option lists keyed by Guid.
 */
using GartaTro.AssetType.SqlServer.Performance;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface IWmiInstanceManager
    {
        void AddInstances(WmiCallbackEventModel wmiModel);
        void RemoveInstances(WmiCallbackEventModel wmiModel);
        ConcurrentDictionary<Guid, List<SqlSyvoVelGatherOptions>> GetInstances();
    }
}
