/*
 * Turns an entity list into perf query XML for nodes and volumes. Node names go into one processor
 * query, while volume uuids are split into pages of a configured size, with one volume query per
 * page. GetQueries collects names, pages the uuids and then builds the queries, filling the
 * returned NodeEntities and VolumeEntities in place. Entries without a name or id are logged and
 * skipped, and a list with no usable node throws.
 */
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GartaTro.AssetType.NetApp.ClusterMode
{
    public interface INetAppClusterModeQueryBuilder
    {
        (NodeEntities, VolumeEntities) GetQueries(IEnumerable<NetAppEntity> entities);
    }

    public class NetAppClusterModeQueryBuilder : INetAppClusterModeQueryBuilder
    {
        private readonly ITrace _trace;
        /// <summary>
        /// Supplies VolumesPerRequest, the number of uuids per volume query.
        /// </summary>
        private readonly NetAppConfig _config;

        public NetAppClusterModeQueryBuilder(NetAppConfig config, ITrace trace)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNull(trace, nameof(trace));

            _config = config;
            _trace = trace;
        }

        public (NodeEntities, VolumeEntities) GetQueries(IEnumerable<NetAppEntity> entities)
        {
            Enforce.NotNullOrEmpty(entities, nameof(entities));

            var nodeEntities = GetNodeInstanceNames(entities);
            var volumeEntities = GetVolumeInstanceUuids(entities);

            // This must run after both collectors, because it reads the InstanceNames and
            // ListOfInstanceUuids they fill.
            BuildQueries(nodeEntities, volumeEntities);

            return (nodeEntities, volumeEntities);
        }

        private NodeEntities GetNodeInstanceNames(IEnumerable<NetAppEntity> entities)
        {
            var result = new NodeEntities();

            // The type match is exact and case-sensitive.
            var listOfNodes = entities.Where(x => x.Type == "node");
            var sb = new StringBuilder();

            foreach (var node in listOfNodes)
            {
                if (string.IsNullOrEmpty(node.Name))
                {
                    _trace.Error($"Null or Empty Node Instance found in NetApp Array.");
                    continue;
                }
                sb.Append($"<instance>{node.Name}</instance>");
            }

            // This throws when no node had a name, including when the list holds no node entities
            // at all, so a list with only volumes fails here.
            if (sb.Length == 0)
            {
                throw new System.NotSupportedException("All the node instances are null or empty for this NetApp Array, please check the configuration.");
            }

            result.InstanceNames = sb.ToString();

            return result;
        }

        private VolumeEntities GetVolumeInstanceUuids(IEnumerable<NetAppEntity> entities)
        {
            var count = 0;
            var listOfNodes = entities.Where(x => x.Type == "volume")?.ToList();

            var result = new VolumeEntities();
            result.ListOfInstanceUuids = new List<string>();

            var sb = new StringBuilder();

            foreach (var volume in listOfNodes)
            {
                if (string.IsNullOrEmpty(volume.Id))
                {
                    _trace.Error($"Null or Empty Instance UUID found in NetApp Array.");
                    continue;
                }
                sb.Append($"<instance-uuid>{volume.Id}</instance-uuid>");
                // The count rises only for kept volumes, so skipped ids do not shorten a page.
                // Example: with VolumesPerRequest 2 and five valid volumes, the pages hold 2, 2
                // and 1 uuids.
                if (IsFullPage(++count))
                {
                    result.ListOfInstanceUuids.Add(sb.ToString());
                    sb.Clear();
                }
            }

            // Flushes the last partial page. When the count is an exact multiple the buffer is
            // already empty and nothing is added, and with no valid volumes the list stays empty.
            if (sb.Length > 0)
            {
                result.ListOfInstanceUuids.Add(sb.ToString());
            }

            return result;
        }

        private bool IsFullPage(int iteration)
        {
            // A VolumesPerRequest of 0 makes the modulo throw DivideByZeroException on the first
            // valid volume.
            return (iteration % _config.VolumesPerRequest) == 0;
        }

        /// <summary>
        /// Fills Query and Queries on the objects passed in rather than returning new ones.
        /// </summary>
        private static void BuildQueries(NodeEntities nodeEntities, VolumeEntities volumeEntities)
        {
            // When called from GetQueries this is always true, because GetNodeInstanceNames throws
            // instead of returning empty names.
            if (!string.IsNullOrEmpty(nodeEntities.InstanceNames))
            {
                // Requests the processor busy and elapsed counters per node, names that
                // ParseCpuData in NetAppPerformanceEntry reads to compute Cpu.
                nodeEntities.Query = $@"<perf-object-get-instances>
				                        <counters>
				                            <counter>processor_busy</counter>
				                            <counter>processor_elapsed_time</counter>
				                        </counters>
				                        <instances>{nodeEntities.InstanceNames}</instances>
				                        <objectname>processor:node</objectname>
			                        </perf-object-get-instances>";
            }

            // Queries is recreated on each call, with one query per uuid page, so no pages gives
            // an empty list.
            volumeEntities.Queries = new List<string>();

            foreach (var queryResult in volumeEntities.ListOfInstanceUuids)
            {
                // The counter list matches the names NetAppPerformanceVolumeCounters parses, and
                // the identity counters come back but are ignored there. instance_uuid lets
                // GetInstanceUuid find the id when no uuid element is present.
                var query = $@"<perf-object-get-instances>
			                     <counters>
					                 <counter>instance_name</counter>
					                 <counter>node_name</counter>
					                 <counter>instance_uuid</counter>
					                 <counter>vserver_name</counter>
					                 <counter>vserver_uuid</counter>
					                 <counter>parent_aggr</counter>
					                 <counter>cifs_read_data</counter>
					                 <counter>cifs_write_data</counter>
					                 <counter>cifs_other_data</counter>
					                 <counter>cifs_read_ops</counter>
					                 <counter>cifs_write_ops</counter>
					                 <counter>cifs_other_ops</counter>
					                 <counter>cifs_read_latency</counter>
					                 <counter>cifs_write_latency</counter>
					                 <counter>cifs_other_latency</counter>
					                 <counter>nfs_read_data</counter>
					                 <counter>nfs_write_data</counter>
					                 <counter>nfs_other_data</counter>
					                 <counter>nfs_read_ops</counter>
					                 <counter>nfs_write_ops</counter>
					                 <counter>nfs_other_ops</counter>
					                 <counter>nfs_read_latency</counter>
					                 <counter>nfs_write_latency</counter>
					                 <counter>nfs_other_latency</counter>
					                 <counter>san_read_data</counter>
					                 <counter>san_write_data</counter>
					                 <counter>san_other_data</counter>
					                 <counter>san_read_ops</counter>
					                 <counter>san_write_ops</counter>
					                 <counter>san_other_ops</counter>
					                 <counter>san_read_latency</counter>
					                 <counter>san_write_latency</counter>
					                 <counter>san_other_latency</counter>
					                 <counter>read_data</counter>
					                 <counter>write_data</counter>
					                 <counter>read_ops</counter>
					                 <counter>write_ops</counter>
					                 <counter>other_ops</counter>
					                 <counter>read_latency</counter>
					                 <counter>write_latency</counter>
					                 <counter>other_latency</counter>
			                     </counters>
			                     <instance-uuids>{queryResult}</instance-uuids>
			                     <objectname>volume</objectname>
			                   </perf-object-get-instances>";
                volumeEntities.Queries.Add(query);
            }
        }
    }
}
