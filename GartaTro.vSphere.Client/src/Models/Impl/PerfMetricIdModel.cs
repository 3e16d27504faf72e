/*
 * Turns a fixed set of counter names, taken from a per-entity-type descriptor, into PerfMetricId
 * entries that can be put into a performance query. The public methods pick a descriptor and, for
 * datastores, LUNs, network adapters and virtual disks, a list of instance names, then pass both
 * to GetPerformanceMetrics. That method holds a single lock while it loads the session's counter
 * table. The table comes from the session cache, or else it is built once from the counter model
 * and stored. Each descriptor name is resolved by searching Rate, then Absolute, then Delta
 * counters. Names that are not found are logged and left out, never thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.BusinessObjects;
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using Microsoft.Extensions.Logging;

namespace GartaTro.vSphere.Client.Models.Impl;

/// <summary>
/// Model responsible for creating performance metric IDs based on available counters and metric descriptors.
/// </summary>
public class PerfMetricIdModel : IPerfMetricIdModel
{
    /// <summary>
    /// Supplies the raw counter list when a session has nothing cached yet.
    /// </summary>
    private readonly IPerfCounterModel _perfCounterModel;
    private readonly ILogger<PerfMetricIdModel> _logger;
        
    /// <summary>
    /// Holds the per-session counter cache, through GetPerformanceCountersCache and
    /// CachePerformanceCounters.
    /// </summary>
    private readonly IClientSessionModel _clientSessionModel;

    /// <summary>
    /// Semaphore for cache access synchronization
    /// </summary>
    private readonly SemaphoreSlim _cacheLock = new SemaphoreSlim(1, 1);
        
    /// <summary>
    /// Initializes a new instance of the <see cref="PerfMetricIdModel" /> class.
    /// </summary>
    /// <param name="perfCounterModel">The performance counter model.</param>
    /// <param name="logger"></param>
    /// <param name="clientSessionModel"></param>
    public PerfMetricIdModel(IPerfCounterModel perfCounterModel, ILogger<PerfMetricIdModel> logger, IClientSessionModel clientSessionModel)
    {
        _perfCounterModel = perfCounterModel;
        _logger = logger;
        _clientSessionModel = clientSessionModel;
    }

    /// <summary>
    /// Retrieves performance metrics for host system component.
    /// </summary>
    /// <param name="session">The client session</param>
    /// <returns>Performance metrics for host systems</returns>
    public async Task<List<PerfMetricId>> GetHostSystemMetrics(IClientSession session)
    {
        // No instances are passed, so each counter is requested with the empty instance string.
        return await GetPerformanceMetrics(session, new HostSystemPerformanceCounterDescriptor());
    }

    /// <summary>
    /// Retrieves performance metrics for datastore(s).
    /// </summary>
    /// <param name="session">The client session</param>
    /// <param name="datastoreUuids">Datastore UUIDs to get metrics for</param>
    /// <returns>Performance metrics for datastore(s)</returns>
    public async Task<List<PerfMetricId>> GetDatastoreMetrics(IClientSession session, string[] datastoreUuids)
    {
        // Every datastore identifier is paired with every datastore counter.
        return await GetPerformanceMetrics(session, new DatastorePerformanceCounterDescriptor(), datastoreUuids);
    }

    /// <summary>
    /// Retrieves performance metrics for SCSI LUN(s).
    /// </summary>
    /// <param name="session">The client session</param>
    /// <param name="scsiLunCanonicalNames">SCSI LUN canonical names to get metrics for</param>
    /// <returns>Performance metrics for SCSI LUN(s)</returns>
    public async Task<List<PerfMetricId>> GetScsiLunMetrics(IClientSession session, string[] scsiLunCanonicalNames)
    {
        return await GetPerformanceMetrics(session, new ScsiLunPerformanceCounterDescriptor(), scsiLunCanonicalNames);
    }

    /// <summary>
    /// Retrieves performance metrics for network adaptor(s).
    /// </summary>
    /// <param name="session">The client session</param>
    /// <param name="networkAdapterNames">Network adapter names to get metrics for</param>
    /// <returns>Performance metrics for network adaptor(s)</returns>
    public async Task<List<PerfMetricId>> GetNetworkAdapterMetrics(IClientSession session, string[] networkAdapterNames)
    {
        return await GetPerformanceMetrics(session, new NetworkAdaptorPerformanceCounterDescriptor(), networkAdapterNames);
    }

    /// <summary>
    /// Retrieves performance metrics for virtual machine component.
    /// </summary>
    /// <param name="session">The client session</param>
    /// <returns>Performance metrics for virtual machines</returns>
    public async Task<List<PerfMetricId>> GetVirtualMachineMetrics(IClientSession session)
    {
        // As with hosts, no instances are passed, so each counter gets the empty instance string.
        return await GetPerformanceMetrics(session, new VirtualMachinePerformanceCounterDescriptor());
    }

    /// <summary>
    /// Retrieves performance metrics for virtual disk(s).
    /// </summary>
    /// <param name="session">The client session</param>
    /// <param name="virtualDiskInstanceIds">Virtual disk instance identifiers to get metrics for</param>
    /// <returns>Performance metrics for virtual disk(s)</returns>
    public async Task<List<PerfMetricId>> GetVirtualDiskMetrics(IClientSession session, string[] virtualDiskInstanceIds)
    {
        return await GetPerformanceMetrics(session, new VirtualDiskPerformanceCounterDescriptor(), virtualDiskInstanceIds);
    }

    /// <summary>
    /// Retrieves performance metrics for the specified session and performance counter descriptor.
    /// </summary>
    /// <param name="clientSession">The client session</param>
    /// <param name="performanceCounterDescriptor">The performance counter descriptor</param>
    /// <param name="instances">Optional array of instance identifiers</param>
    /// <returns>A list of performance metrics</returns>
    private async Task<List<PerfMetricId>> GetPerformanceMetrics(
        IClientSession clientSession,
        IPerformanceCounterDescriptor performanceCounterDescriptor,
        string[] instances = null)
    {
        var result = new List<PerfMetricId>();

        // The lock covers the cache check, the possible server fetch and the resolution of names.
        // As a result, concurrent first calls fetch the counters only once. The semaphore belongs
        // to this model instance rather than to a session, so calls for different sessions also
        // wait for one another.
        await _cacheLock.WaitAsync();
        try
        {
            var performanceCounters = await GetOrCachePerformanceCounters(clientSession);
                
            // A null array and an empty array both take the path without instances.
            if (instances is { Length: > 0 }) 
                result.AddRange(ProcessCountersWithInstances(performanceCounters, performanceCounterDescriptor, instances));
            else
                result.AddRange(ProcessCountersWithoutInstances(performanceCounters, performanceCounterDescriptor));
        }
        finally
        {
            // Released in finally so that a failed fetch or lookup does not leave later callers
            // blocked.
            _cacheLock.Release();
        }

        return result;
    }

    /// <summary>
    /// Gets cached performance counters or retrieves them if not cached
    /// </summary>
    private async Task<Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>>> GetOrCachePerformanceCounters(IClientSession clientSession)
    {
        // A null result means the session has no cached table yet.
        var performanceCounters = _clientSessionModel.GetPerformanceCountersCache(clientSession);
            
        if (performanceCounters == null)
        {
            // If this fetch throws, nothing is cached, and the next call tries again.
            performanceCounters = await GetPerformanceCounters(clientSession);
            _clientSessionModel.CachePerformanceCounters(clientSession, performanceCounters);
        }
            
        return performanceCounters;
    }

    /// <summary>
    /// Processes counters when instances are provided
    /// </summary>
    private List<PerfMetricId> ProcessCountersWithInstances(
        Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>> performanceCounters,
        IPerformanceCounterDescriptor performanceCounterDescriptor,
        string[] instances)
    {
        var result = new List<PerfMetricId>();
            
        // Results are grouped by instance and then ordered by counter. For example, instances
        // {"a","b"} and counters {c1,c2} give a,c1 then a,c2 then b,c1 then b,c2. A missing
        // counter is skipped and logged once for each instance.
        foreach (var instance in instances)
        {
            foreach (var counterName in performanceCounterDescriptor.Counters)
            {
                var perfCounterInfo = FindCounterByKey(performanceCounters, counterName);

                if (perfCounterInfo != null)
                    result.Add(new PerfMetricId(perfCounterInfo, instance));
                else
                    _logger.LogWarning("Performance counter '{CounterName}' not found in session counters for instance '{Instance}'", 
                        counterName, instance);
            }
        }
            
        return result;
    }

    /// <summary>
    /// Processes counters when no instances are provided
    /// </summary>
    private List<PerfMetricId> ProcessCountersWithoutInstances(
        Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>> performanceCounters,
        IPerformanceCounterDescriptor performanceCounterDescriptor)
    {
        var result = new List<PerfMetricId>();
            
        // Use default instance (empty string) when no specific instances are provided
        foreach (var counterName in performanceCounterDescriptor.Counters)
        {
            var perfCounterInfo = FindCounterByKey(performanceCounters, counterName);

            // The empty string is stored as the instance for every counter on this path.
            if (perfCounterInfo != null)
                result.Add(new PerfMetricId(perfCounterInfo, string.Empty));
            else
                _logger.LogWarning("Performance counter '{CounterName}' not found in session counters", counterName);
        }
            
        return result;
    }

    /// <summary>
    /// Finds a performance counter by its key, checking 'Rate' first, then 'Absolute', then 'Delta' StatisticsType.
    /// </summary>
    /// <param name="performanceCounters">All performance counters organized by StatisticsType</param>
    /// <param name="counterKey">The counter key to find</param>
    /// <returns>The found PerfCounterInfo or null if not found in any StatisticsType</returns>
    private PerfCounterInfo FindCounterByKey(Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>> performanceCounters, string counterKey)
    {
        // A Rate match is returned without a log entry. For example, a name present only under
        // Absolute and Delta resolves to the Absolute counter and logs a warning. Statistics types
        // other than these three are never searched.
        if (performanceCounters.TryGetValue(PerfStatisticsType.Rate, out var rateCounters) &&
            rateCounters.TryGetValue(counterKey, out var rateCounter))
        {
            return rateCounter;
        }

        if (performanceCounters.TryGetValue(PerfStatisticsType.Absolute, out var absoluteCounters) &&
            absoluteCounters.TryGetValue(counterKey, out var absoluteCounter))
        {
            _logger.LogWarning("Performance counter '{CounterName}' found via fallback in StatisticsType 'Absolute'", counterKey);
            return absoluteCounter;
        }

        if (performanceCounters.TryGetValue(PerfStatisticsType.Delta, out var deltaCounters) &&
            deltaCounters.TryGetValue(counterKey, out var deltaCounter))
        {
            _logger.LogWarning("Performance counter '{CounterName}' found via fallback in StatisticsType 'Delta'", counterKey);
            return deltaCounter;
        }

        // Callers treat null as not found and skip the name.
        return null;
    }

    /// <summary>
    /// Retrieves and organizes performance counters by their statistics type.
    /// </summary>
    /// <param name="session">The client session for performance counter retrieval</param>
    /// <returns>A dictionary of performance counters organized by statistics type</returns>
    private async Task<Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>>> GetPerformanceCounters(IClientSession session)
    {
        // Counters are bucketed by statistics type and then keyed by their string form, the same
        // form that descriptor names are looked up by.
        var perfCounterInfos = await _perfCounterModel.Get(session);
        var performanceCounters = new Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>>();

        foreach (var perfCounterInfo in perfCounterInfos)
        {
            var statisticsType = perfCounterInfo.StatisticsType;
            // The key is the counter's ToString() value. Descriptor names must match it exactly,
            // because the dictionary uses the default case-sensitive string comparison.
            var counterKey = perfCounterInfo.ToString();

            if (!performanceCounters.ContainsKey(statisticsType))
            {
                performanceCounters[statisticsType] = new Dictionary<string, PerfCounterInfo>();
            }

            // The first counter with a given key and type wins. Later duplicates are logged and
            // dropped, which keeps Add from throwing.
            if (performanceCounters[statisticsType].ContainsKey(counterKey))
            {
                _logger.LogWarning("Duplicate performance counter key '{CounterKey}' with StatisticsType '{StatisticsType}' encountered", counterKey, statisticsType);
                continue;
            }

            performanceCounters[statisticsType].Add(counterKey, perfCounterInfo);
        }

        return performanceCounters;
    }
}
