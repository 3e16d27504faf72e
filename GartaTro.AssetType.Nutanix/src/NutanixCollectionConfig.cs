/*
 * Builds the full set of API request settings that the collector reads through CollectionConfig,
 * all at construction time. The constructor creates a single Config, and InitializeConfig fills
 * it. Eleven helper methods each register one resource type in CollectorFilters, mapped to an
 * ordered list of endpoint-plus-query-parameter entries. Two more methods then set the page/count
 * and offset/length pagination defaults. Every stats entry asks for hourly samples starting one
 * day before its helper ran, so those start times are frozen when the object is created.
 */
using System.Collections.Generic;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Collectors;
using System;
using GartaTro.Collector.Nutanix.Utilities.Extensions;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Implements INutanixCollectionConfig by exposing a prebuilt Config whose contents are decided
    /// entirely inside the constructor.
    /// </summary>
    public class NutanixCollectionConfig : INutanixCollectionConfig
    {
        /// <summary>
        /// Assigned only in the constructor, since the setter is private. Its filters and
        /// pagination dictionaries are filled before the constructor returns, so any later read
        /// sees the finished configuration.
        /// </summary>
        public Config CollectionConfig { get; private set; }

        /// <summary>
        /// Building is eager: every timestamp and dictionary is created here, so constructing a new
        /// instance is the way to get start times relative to the current moment.
        /// </summary>
        public NutanixCollectionConfig(INutanixConfig collectorConfig)
        {
            // This must precede InitializeConfig because every helper writes into
            // CollectionConfig, which would still be null otherwise. Add is called on
            // CollectorFilters directly, so that collection must already exist once Config is
            // constructed.
            CollectionConfig = new Config { IsStackTraceEnabled = true };

            InitializeConfig();
        }

        /// <summary>
        /// Calls each helper exactly once. The helpers write disjoint resource type keys, so none
        /// of them depends on another having run first.
        /// </summary>
        private void InitializeConfig()
        {
            AddClusterQueryParams();
            AddHostQueryParams();
            AddStorageQueryParams();
            AddVmQueryParams();
            AddV1VmQueryParams();
            AddRemoteSitesQueryParams();
            AddProtectionDomainsQueryParams();
            AddVolumeGroupsQueryParams();
            AddVStoresQueryParams();
            AddVirtualDisksQueryParams();
            AddV1VirtualDisksQueryParams();

            // Pagination defaults are independent of the filters. The two styles describe the same
            // first window of 25 items: page 1 with count 25, or offset 0 with length 25.
            SetPageCountPaginationValues();
            SetOffsetLengthPaginationValues();
        }

        /// <summary>
        /// Registers Cluster with one stats entry. An interval of 3600 seconds over a window
        /// starting one day back gives 86400 / 3600 = 24 hourly intervals.
        /// </summary>
        private void AddClusterQueryParams()
        {
            // The start time is UtcNow minus one day, converted by the ToUnixTimeMicroSeconds
            // extension and then to a decimal string. Because it is UTC, the value does not shift
            // with the machine's time zone. The metrics value is a single comma-and-space
            // separated string, not a list.
            var clusterMetrics = new Config.CollectorParameters
            {
                Endpoint = "/cluster/stats",
                QueryParams = new Dictionary<string, string>  {
                    { "interval_in_secs", "3600" },
                    { "start_time_in_usecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString() },
                    { "metrics", "avg_io_latency_usecs, avg_read_io_latency_usecs, avg_write_io_latency_usecs, content_cache_hit_ppm, content_cache_logical_memory_usage_bytes, content_cache_logical_ssd_usage_bytes, content_cache_num_hits, content_cache_physical_memory_usage_bytes, content_cache_physical_ssd_usage_bytes, content_cache_saved_memory_usage_bytes, content_cache_saved_ssd_usage_bytes, controller_avg_io_latency_usecs, controller_avg_read_io_size_kbytes, controller_avg_write_io_size_kbytes, controller_io_bandwidth_kBps, controller_num_iops, controller_num_read_iops, controller_num_write_iops, controller_read_io_bandwidth_kBps, controller_total_io_size_kbytes, controller_total_read_io_size_kbytes, controller_write_io_bandwidth_kBps, hypervisor_avg_io_latency_usecs, hypervisor_avg_read_io_latency_usecs, hypervisor_avg_write_io_latency_usecs, hypervisor_cpu_usage_ppm, hypervisor_io_bandwidth_kBps, hypervisor_kvm_memory_usage_ppm, hypervisor_memory_usage_ppm, hypervisor_num_iops, hypervisor_num_read_iops, hypervisor_num_write_iops, hypervisor_read_io_bandwidth_kBps, hypervisor_total_io_size_kbytes, hypervisor_total_read_io_size_kbytes, hypervisor_write_io_bandwidth_kBps, io_bandwidth_kBps, num_iops, num_read_iops, num_write_iops, read_io_bandwidth_kBps, replication_received_bandwidth_kBps, replication_transmitted_bandwidth_kBps, total_io_size_kbytes, total_read_io_size_kbytes, write_io_bandwidth_kBps, controller_avg_read_io_latency_usecs, controller_avg_write_io_latency_usecs" },
                }
            };

            // Wrapped in a list because CollectorFilters maps each resource type to a list of
            // entries, even when, as here, there is only one.
            CollectionConfig.CollectorFilters.Add(NutanixResourceType.Cluster, new List<Config.CollectorParameters> { clusterMetrics });
        }

        /// <summary>
        /// Same shape as the cluster entry but per host. The endpoint keeps a literal {uuid} token,
        /// so whatever issues the request has to substitute each host's identifier first.
        /// </summary>
        private void AddHostQueryParams()
        {
            var hostMetrics = new Config.CollectorParameters
            {
                Endpoint = "/hosts/{uuid}/stats",
                QueryParams = new Dictionary<string, string>
                {
                    { "interval_in_secs", "3600" },
                    { "start_time_in_usecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString() },
                    { "metrics", "avg_io_latency_usecs, avg_read_io_latency_usecs, avg_write_io_latency_usecs, content_cache_hit_ppm, content_cache_logical_memory_usage_bytes, content_cache_logical_ssd_usage_bytes, content_cache_physical_memory_usage_bytes, content_cache_physical_ssd_usage_bytes, content_cache_saved_memory_usage_bytes, content_cache_saved_ssd_usage_bytes, controller_avg_io_latency_usecs, controller_avg_read_io_latency_usecs, controller_avg_read_io_size_kbytes, controller_avg_write_io_latency_usecs, controller_avg_write_io_size_kbytes, controller_io_bandwidth_kBps, controller_num_iops, controller_num_read_iops, controller_num_write_iops, controller_read_io_bandwidth_kBps, controller_total_io_size_kbytes, controller_total_read_io_size_kbytes, controller_write_io_bandwidth_kBps, hypervisor_avg_io_latency_usecs, hypervisor_avg_read_io_latency_usecs, hypervisor_avg_write_io_latency_usecs, hypervisor_cpu_usage_ppm, hypervisor_io_bandwidth_kBps, hypervisor_memory_usage_ppm, hypervisor_num_iops, hypervisor_num_read_iops, hypervisor_num_write_iops, hypervisor_read_io_bandwidth_kBps, hypervisor_total_io_size_kbytes, hypervisor_total_read_io_size_kbytes, hypervisor_write_io_bandwidth_kBps, io_bandwidth_kBps, num_iops, num_read_iops, num_write_iops, read_io_bandwidth_kBps, total_io_size_kbytes, total_read_io_size_kbytes, write_io_bandwidth_kBps" },
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.Hosts, new List<Config.CollectorParameters> { hostMetrics });
        }

        /// <summary>
        /// Per storage container stats, built like the host entry with a {uuid} token and the same
        /// one-day, hourly window. Its metric list is shorter than the host one and adds
        /// hypervisor_total_read_io_time_usecs.
        /// </summary>
        private void AddStorageQueryParams()
        {
            var storageMetrics = new Config.CollectorParameters
            {
                Endpoint = "/storage_containers/{uuid}/stats",
                QueryParams = new Dictionary<string, string> {
                    { "interval_in_secs", "3600" },
                    { "start_time_in_usecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString() },
                    { "metrics", "avg_io_latency_usecs, avg_read_io_latency_usecs, avg_write_io_latency_usecs, controller_avg_io_latency_usecs, controller_avg_read_io_latency_usecs, controller_avg_read_io_size_kbytes, controller_avg_write_io_latency_usecs, controller_avg_write_io_size_kbytes, controller_io_bandwidth_kBps, controller_num_iops, controller_num_read_iops, controller_num_write_iops, controller_read_io_bandwidth_kBps, controller_total_io_size_kbytes, controller_total_read_io_size_kbytes, controller_write_io_bandwidth_kBps, hypervisor_avg_io_latency_usecs, hypervisor_avg_read_io_latency_usecs, hypervisor_avg_write_io_latency_usecs, hypervisor_io_bandwidth_kBps, hypervisor_num_read_iops, hypervisor_num_write_iops, hypervisor_read_io_bandwidth_kBps, hypervisor_total_io_size_kbytes, hypervisor_total_read_io_size_kbytes, hypervisor_total_read_io_time_usecs, hypervisor_write_io_bandwidth_kBps, io_bandwidth_kBps, num_iops, num_read_iops, num_write_iops, read_io_bandwidth_kBps, total_io_size_kbytes, total_read_io_size_kbytes, write_io_bandwidth_kBps" },
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.StorageContainers, new List<Config.CollectorParameters> { storageMetrics });
        }

        /// <summary>
        /// Registers two entries for VirtualMachines, in list order: first the /vms listing with
        /// disk and NIC configuration included, then the per-VM stats request.
        /// </summary>
        private void AddVmQueryParams()
        {
            var vmMetrics = new Config.CollectorParameters
            {
                Endpoint = "/vms",
                QueryParams = new Dictionary<string, string>
                {
                    { "include_vm_disk_config", "true" },
                    { "include_vm_nic_config", "true" },
                }
            };
            // Created with an empty dictionary and filled by the Add calls below. Dictionary.Add
            // throws ArgumentException when a key is added twice, so each key may appear only
            // once.
            var vmStats = new Config.CollectorParameters
            {
                Endpoint = "/vms/{uuid}/stats",
                QueryParams = new Dictionary<string, string>()
            };
            // The keys in this entry are camelCase (intervalInSecs, startTimeInUsecs), unlike the
            // snake_case keys of the cluster, host and storage entries. The spelling is chosen per
            // entry, not shared.
            vmStats.QueryParams.Add("intervalInSecs", "3600");
            // Evaluated when this method runs, so the start time is fixed at construction. It may
            // differ slightly from the start times computed in the other helpers.
            vmStats.QueryParams.Add("startTimeInUsecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString());
            vmStats.QueryParams.Add("metrics", "hypervisor_cpu_usage_ppm, hypervisor_memory_usage_ppm, hypervisor_consumed_memory_bytes, memory_usage_ppm, memory_usage_ppm, controller_read_io_bandwidth_kBps, controller_write_io_bandwidth_kBps, controller_num_read_iops, controller_num_write_iops, controller_avg_io_latency_usecs, controller_avg_read_io_latency_usecs, controller_avg_write_io_latency_usecs, hypervisor_avg_io_latency_usecs,num_read_iops,hypervisor_write_io_bandwidth_kBps,controller_num_iops,avg_read_io_latency_usecs,controller_total_read_io_size_kbytes,controller_total_io_size_kbytes,hypervisor_avg_read_io_latency_usecs,num_write_iops,num_iops,guest.memory_usage_ppm,guest.memory_usage_bytes,controller_io_bandwidth_kBps,hypervisor_num_write_iops,total_read_io_size_kbytes,hypervisor_total_io_size_kbytes,avg_io_latency_usecs,hypervisor_num_read_iops,hypervisor_avg_write_io_latency_usecs,read_io_bandwidth_kBps,hypervisor_num_iops,hypervisor_io_bandwidth_kBps,controller_avg_read_io_size_kbytes,avg_write_io_latency_usecs,write_io_bandwidth_kBps,hypervisor_read_io_bandwidth_kBps,controller_avg_write_io_size_kbytes,total_io_size_kbytes,io_bandwidth_kBps,gpu_usage_ppm");
            CollectionConfig.CollectorFilters.Add(NutanixResourceType.VirtualMachines, new List<Config.CollectorParameters> { vmMetrics, vmStats });
        }

        /// <summary>
        /// Builds the same two entries as AddVmQueryParams, with identical endpoints, keys and
        /// metrics, but registers them under HypervVms. The two methods share no code, so they must
        /// be edited together to stay alike.
        /// </summary>
        private void AddV1VmQueryParams()
        {
            var vmMetrics = new Config.CollectorParameters
            {
                Endpoint = "/vms",
                QueryParams = new Dictionary<string, string>
                {
                    { "include_vm_disk_config", "true" },
                    { "include_vm_nic_config", "true" },
                }
            };
            var vmStats = new Config.CollectorParameters
            {
                Endpoint = "/vms/{uuid}/stats",
                QueryParams = new Dictionary<string, string>()
            };
            vmStats.QueryParams.Add("intervalInSecs", "3600");
            // Computed separately from the VirtualMachines start time, so the two resource types
            // can carry slightly different timestamps.
            vmStats.QueryParams.Add("startTimeInUsecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString());
            vmStats.QueryParams.Add("metrics", "hypervisor_cpu_usage_ppm, hypervisor_memory_usage_ppm, hypervisor_consumed_memory_bytes, memory_usage_ppm, memory_usage_ppm, controller_read_io_bandwidth_kBps, controller_write_io_bandwidth_kBps, controller_num_read_iops, controller_num_write_iops, controller_avg_io_latency_usecs, controller_avg_read_io_latency_usecs, controller_avg_write_io_latency_usecs, hypervisor_avg_io_latency_usecs,num_read_iops,hypervisor_write_io_bandwidth_kBps,controller_num_iops,avg_read_io_latency_usecs,controller_total_read_io_size_kbytes,controller_total_io_size_kbytes,hypervisor_avg_read_io_latency_usecs,num_write_iops,num_iops,guest.memory_usage_ppm,guest.memory_usage_bytes,controller_io_bandwidth_kBps,hypervisor_num_write_iops,total_read_io_size_kbytes,hypervisor_total_io_size_kbytes,avg_io_latency_usecs,hypervisor_num_read_iops,hypervisor_avg_write_io_latency_usecs,read_io_bandwidth_kBps,hypervisor_num_iops,hypervisor_io_bandwidth_kBps,controller_avg_read_io_size_kbytes,avg_write_io_latency_usecs,write_io_bandwidth_kBps,hypervisor_read_io_bandwidth_kBps,controller_avg_write_io_size_kbytes,total_io_size_kbytes,io_bandwidth_kBps,gpu_usage_ppm");
            CollectionConfig.CollectorFilters.Add(NutanixResourceType.HypervVms, new List<Config.CollectorParameters> { vmMetrics, vmStats });
        }

        /// <summary>
        /// Registers three RemoteSites entries in list order: the site listing (full details,
        /// deleted sites included), the DR snapshot listing, and per-site stats.
        /// </summary>
        private void AddRemoteSitesQueryParams()
        {
            var remoteSitesMetrics = new Config.CollectorParameters
            {
                Endpoint = "/remote_sites",
                QueryParams = new Dictionary<string, string>
                {
                    { "full_details", "true" },
                    { "include_deleted", "true" },
                }
            };

            // Only full_details is passed here. Deleted items are requested for the site listing
            // above but not for snapshots.
            var drSnapshot = new Config.CollectorParameters
            {
                Endpoint = "/remote_sites/dr_snapshots",
                QueryParams = new Dictionary<string, string>
                {
                    { "full_details", "true" }
                }
            };


            // This endpoint carries a {name} token rather than {uuid}, so the value substituted
            // for each remote site differs from the host and disk cases. The four metrics cover
            // replication bandwidth and byte counts.
            var remoteSitesStats = new Config.CollectorParameters
            {
                Endpoint = "/remote_sites/{name}/stats",
                QueryParams = new Dictionary<string, string>  {
                    { "interval_in_secs", "3600" },
                    { "start_time_in_usecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString() },
                    { "metrics", "replication_received_bandwidth_kBps, replication_transmitted_bandwidth_kBps, replication_num_received_bytes, replication_num_transmitted_bytes" }
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.RemoteSites, new List<Config.CollectorParameters> { remoteSitesMetrics, drSnapshot, remoteSitesStats });
        }

        /// <summary>
        /// Registers four ProtectionDomains entries in list order: domains and consistency groups
        /// (both including deleted items), DR snapshots with full details, and per-domain stats
        /// keyed by {name}.
        /// </summary>
        private void AddProtectionDomainsQueryParams()
        {
            var protectionDomains = new Config.CollectorParameters
            {
                Endpoint = "/protection_domains",
                QueryParams = new Dictionary<string, string>
                {
                    { "include_deleted", "true" }
                }
            };

            var consistencyGroups = new Config.CollectorParameters
            {
                Endpoint = "/protection_domains/consistency_groups",
                QueryParams = new Dictionary<string, string>
                {
                    { "include_deleted", "true" }
                }
            };

            var drSnapshot = new Config.CollectorParameters
            {
                Endpoint = "/protection_domains/dr_snapshots",
                QueryParams = new Dictionary<string, string>
                {
                    { "full_details", "true" }
                }
            };

            // Uses the same one-day, hourly window and the same four replication metrics as the
            // remote site stats, listed in a different order.
            var protectionDomainStats = new Config.CollectorParameters
            {
                Endpoint = "/protection_domains/{name}/stats",
                QueryParams = new Dictionary<string, string>  {
                    { "interval_in_secs", "3600" },
                    { "start_time_in_usecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString() },
                    { "metrics", "replication_num_received_bytes, replication_num_transmitted_bytes, replication_received_bandwidth_kBps, replication_transmitted_bandwidth_kBps" }
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.ProtectionDomains, new List<Config.CollectorParameters> { protectionDomains, consistencyGroups, drSnapshot, protectionDomainStats });
        }

        /// <summary>
        /// Registers a single listing entry with no time window or metrics; only the disk size and
        /// disk path flags are passed.
        /// </summary>
        private void AddVolumeGroupsQueryParams()
        {
            var volumeGroups = new Config.CollectorParameters
            {
                Endpoint = "/volume_groups",
                QueryParams = new Dictionary<string, string>
                {
                    { "include_disk_size", "true" },
                    { "include_disk_path", "true" },
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.VolumeGroups, new List<Config.CollectorParameters> { volumeGroups });
        }

        /// <summary>
        /// Also a listing-only entry, with deleted vstores included and no stats request.
        /// </summary>
        private void AddVStoresQueryParams()
        {
            var vStores = new Config.CollectorParameters
            {
                Endpoint = "/vstores",
                QueryParams = new Dictionary<string, string>
                {
                    { "include_deleted", "true" }
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.VStores, new List<Config.CollectorParameters> { vStores });
        }

        /// <summary>
        /// Per virtual disk stats with snake_case keys and a mixed metric list, registered under
        /// VirtualDisks.
        /// </summary>
        private void AddVirtualDisksQueryParams()
        {
            var virtualDisks = new Config.CollectorParameters
            {
                Endpoint = "/virtual_disks/{uuid}/stats",
                QueryParams = new Dictionary<string, string>
                {
                    { "interval_in_secs", "3600" },
                    { "start_time_in_usecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString() },
                    { "metrics", "avg_read_io_latency_usecs, avg_write_io_latency_usecs, num_read_iops, num_write_iops, read_io_bandwidth_kBps, write_io_bandwidth_kBps, avg_io_latency_usecs, io_bandwidth_kBps, num_iops, total_read_io_size_kbytes, total_io_size_kbytes, controller_num_iops, controller_total_io_size_kbytes, controller_num_write_iops, controller_num_read_iops, controller_total_read_io_size_kbytes, controller_avg_io_latency_usecs, controller_read_io_bandwidth_kBps, controller_io_bandwidth_kBps, controller_write_io_bandwidth_kBps, controller_avg_read_io_latency_usecs, controller_avg_write_io_latency_usecs" }
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.VirtualDisks, new List<Config.CollectorParameters> { virtualDisks });
        }

        /// <summary>
        /// Targets the same endpoint as AddVirtualDisksQueryParams but uses camelCase keys and a
        /// controller-only metric list, registered under HypervDisks. Both entries keep the literal
        /// {uuid} token.
        /// </summary>
        private void AddV1VirtualDisksQueryParams()
        {
            var virtualDisks = new Config.CollectorParameters
            {
                Endpoint = "/virtual_disks/{uuid}/stats",
                QueryParams = new Dictionary<string, string>
                {
                    { "intervalInSecs", "3600" },
                    { "startTimeInUsecs", DateTime.UtcNow.AddDays(-1).ToUnixTimeMicroSeconds().ToString() },
                    { "metrics", "controller_num_iops, controller_num_read_iops, controller_num_write_iops, controller_io_bandwidth_kBps, controller_read_io_bandwidth_kBps, controller_write_io_bandwidth_kBps, controller_avg_io_latency_usecs, controller_avg_read_io_latency_usec, controller_avg_write_io_latency_usecs, controller_avg_read_io_latency_usecs,controller_total_io_size_kbytes" }
                }
            };

            CollectionConfig.CollectorFilters.Add(NutanixResourceType.HypervDisks, new List<Config.CollectorParameters> { virtualDisks });
        }

        /// <summary>
        /// Replaces the whole PageCountPaginationValues dictionary rather than adding to it. Page
        /// starts at 1 and count is 25, so the first page covers items 1 to 25. The values are
        /// strings, like the query parameters.
        /// </summary>
        private void SetPageCountPaginationValues()
        {
            CollectionConfig.PageCountPaginationValues = new Dictionary<string, string>
            {
                { "page", "1" },
                { "count", "25" }
            };
        }

        /// <summary>
        /// Offset is zero-based, whereas page above starts at 1. With length 25, offset 0 covers
        /// items 0 to 24, and the following window would begin at offset 25.
        /// </summary>
        private void SetOffsetLengthPaginationValues()
        {
            CollectionConfig.OffsetLengthPaginationValues = new Dictionary<string, string>
            {
                { "offset", "0" },
                { "length", "25" }
            };
        }
    }
}
