/*
 * Tracks a StatusState for every pair of resource group and region, seeded from the Config's
 * region lists. Instances are built for one group or a set of groups and merged with Combine.
 * Combine returns a new instance whose dictionaries are copied but whose StatusState objects are
 * shared, so later SetStatus calls show through every instance holding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Cloud.Aws.Collector.Utilities.Newtonsoft;
using Newtonsoft.Json;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Status
{
    [JsonConverter(typeof(CollectorStatusConverter))]
    public class ResourceGroupStatus
    {
        /// <summary>
        /// Kept so Combine can pass it to the merged instance; the other status's config is not
        /// used.
        /// </summary>
        private readonly Config _config;
        private readonly Dictionary<ResourceGroup, Dictionary<string, StatusState>> _statuses;

        public ResourceGroupStatus(IEnumerable<ResourceGroup> resourceGroups, Config config)
        {
            Guard.ArgumentIsNotNull(resourceGroups, nameof(resourceGroups));
            Guard.ArgumentIsNotNull(config, nameof(config));

            var groups = resourceGroups.ToArray();
            _config = config;

            // Every region in AllRegions gets an entry, so lookups for any region in that list
            // succeed.
            var regions = config.AllRegions;

            _statuses = new Dictionary<ResourceGroup, Dictionary<string, StatusState>>(groups.Length);
            foreach (var group in groups)
            {
                _statuses[group] = new Dictionary<string, StatusState>(regions.Count);
                foreach (var region in regions)
                {
                    // Selected and queried regions stay Undefined; selected but unqueried ones
                    // become Disabled; regions outside SelectedRegions become Skipped. For
                    // example, with AllRegions a, b, c, SelectedRegions a, b and RegionsToQuery a,
                    // the result is a Undefined, b Disabled, c Skipped.
                    var statusType = StatusType.Undefined;

                    if (config.SelectedRegions.Contains(region))
                    {
                        if (!config.RegionsToQuery.Contains(region))
                        {
                            statusType = StatusType.Disabled;
                        }
                    }
                    else
                    {
                        statusType = StatusType.Skipped;
                    }

                    // Each group gets its own StatusState per region, so status changes in one
                    // group do not affect another.
                    _statuses[group][region] = new StatusState(statusType);
                }
            }
        }

        public ResourceGroupStatus(ResourceGroup resourceGroup, Config config) : this(new[] { resourceGroup }, config)
        {

        }

        /// <summary>
        /// Copies both dictionary levels but keeps the same StatusState objects from
        /// initDictionary.
        /// </summary>
        private ResourceGroupStatus(Config config, Dictionary<ResourceGroup, Dictionary<string, StatusState>> initDictionary)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(initDictionary, nameof(initDictionary));

            _config = config;
            _statuses = new Dictionary<ResourceGroup, Dictionary<string, StatusState>>(initDictionary.Keys.Count);
            foreach (var group in initDictionary)
            {
                _statuses[group.Key] = new Dictionary<string, StatusState>(group.Value.Count);
                foreach (var region in group.Value)
                {
                    _statuses[group.Key][region.Key] = region.Value;
                }
            }
        }

        public Dictionary<ResourceGroup, Dictionary<string, StatusState>> Status
        {
            get
            {
                // Returns fresh dictionaries at both levels, so callers cannot add or remove
                // entries here, but the StatusState values are the live shared objects.
                return _statuses.ToDictionary(p => p.Key, p => p.Value.ToDictionary(q => q.Key, q => q.Value));
            }
        }

        public StatusState FindStatusState(string region)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));
            // Zero or several groups would make a region ambiguous, so exactly one is required; a
            // region missing from AllRegions throws KeyNotFoundException from the indexer.
            if (_statuses.Count != 1)
            {
                throw new InvalidOperationException($"This method can only be used when there is one progress group");
            }
            return _statuses.First().Value[region];
        }

        public ResourceGroupStatus Combine(ResourceGroupStatus status)
        {
            Guard.ArgumentIsNotNull(status, nameof(status));

            // Flattens both outer maps into one; ToDictionary throws ArgumentException if both
            // hold an equal group key, so the statuses combined must cover distinct groups.
            var deltaStatuses = new[] { _statuses, status._statuses }
                .SelectMany(dict => dict)
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            return new ResourceGroupStatus(_config, deltaStatuses);
        }
    }
}
