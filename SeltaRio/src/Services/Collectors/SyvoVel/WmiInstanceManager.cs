/*
 * Keeps the SQL Server instances found on each announced WMI server, keyed by server UUID.
 * AddInstances builds connection options from the callback, asks the discoverer for instance names
 * and stores one gather options entry per instance. RemoveInstances drops a server's entry.
 * GetInstances hands out the live dictionary, so the collection code reads and changes the same
 * option objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using GartaTro.AssetType.SqlServer.Performance;
using SeltaRio.Services.Collectors.SyvoVel.Interfaces;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public class WmiInstanceManager : IWmiInstanceManager
    {
        private readonly ConcurrentDictionary<Guid, List<SqlSyvoVelGatherOptions>> _discoveredInstances;
        private readonly IWmiConnectionOptionsBuilder _optionsBuilder;
        private readonly ITrace _logger;
        private readonly IWmiInstanceDiscoverer _instanceDiscoverer;

        public WmiInstanceManager(ITrace logger, IWmiInstanceDiscoverer instanceDiscoverer)
        {
            Enforce.NotNull(instanceDiscoverer, nameof(instanceDiscoverer));
            Enforce.NotNull(logger, nameof(logger));

            _optionsBuilder = new WmiConnectionOptionsBuilder(logger);

            _logger = logger;
            _instanceDiscoverer = instanceDiscoverer;

            _discoveredInstances = new ConcurrentDictionary<Guid, List<SqlSyvoVelGatherOptions>>();
        }

        /// <summary>
        /// Discovery failures are logged, not thrown. WMI ManagementExceptions become warnings with
        /// their error code, and anything else becomes an error.
        /// </summary>
        public void AddInstances(WmiCallbackEventModel wmiModel)
        {
            try
            {
                DiscoverInstancesInWmiServer(wmiModel);
            }
            catch (ManagementException ex)
            {
                _logger.Warn($"ManagementException when discovering sql instances in server with uuid {wmiModel.Data.Uuid} - Error: {ex.Message} Code: {ex.ErrorCode}");
            }
            catch (Exception ex)
            {
                _logger.Error($"Error when discovering sql instances in server with uuid {wmiModel.Data.Uuid}", ex);
            }
        }

        public ConcurrentDictionary<Guid, List<SqlSyvoVelGatherOptions>> GetInstances()
        {
            return _discoveredInstances;
        }

        /// <summary>
        /// An unknown UUID is logged as an error and otherwise ignored.
        /// </summary>
        public void RemoveInstances(WmiCallbackEventModel wmiModel)
        {
            if (!_discoveredInstances.TryRemove(wmiModel.Data.Uuid, out _))
            {
                _logger.Error("Error Removing instances from dictionary.");
            }
        }

        private void DiscoverInstancesInWmiServer(WmiCallbackEventModel wmiModel)
        {
            WmiConnectionOptions options = _optionsBuilder.GetWmiOptions(wmiModel);

            // All instances of one server share the same connection options object.
            List<SqlSyvoVelGatherOptions> gatherOptions = _instanceDiscoverer
                .GetInstances(options)
                .Select((string instance) => new SqlSyvoVelGatherOptions()
                {
                    WmiConnectionOptions = options,
                    InstanceName = instance,
                    ServerUuid = wmiModel.Data.Uuid
                })
                .ToList();

            // If the UUID is already present, the earlier list is kept and the new discovery is
            // discarded and logged. A repeated announcement therefore does not refresh the
            // instances until the server is removed.
            if (!_discoveredInstances.TryAdd(wmiModel.Data.Uuid, gatherOptions))
            {
                _logger.Error("Error when adding instance data to dictionary.");
            }
        }
    }
}
