/*
 * Adds and removes SQL gather options by WmiCallbackEventModel. GetInstances returns a
 * ConcurrentDictionary keyed by Guid, but each value is an ordinary List<T> and is not thread-safe
 * itself.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface IWmiInstanceManager
    {
        void AddInstances(WmiCallbackEventModel wmiModel);
        void RemoveInstances(WmiCallbackEventModel wmiModel);
        ConcurrentDictionary<Guid, List<SqlSyvoVelGatherOptions>> GetInstances();
    }
}
