/*
 * Turns a list of NetApp entities into the XML request bodies that ask a cluster-mode array for
 * performance counters. GetQueries first splits the entities by Type. Entries of type "node" are
 * joined into one run of instance elements. Entries of type "volume" are joined into pages of
 * instance-uuid elements, sized by the configured VolumesPerRequest. BuildQueries then wraps those
 * fragments in perf-object-get-instances requests, one for all nodes and one per volume page, and
 * stores them on the same NodeEntities and VolumeEntities objects that are returned. Entities with
 * an empty name or id are logged through the trace and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Helper;
using GartaTro.AssetType.NetApp.Models;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.AssetType.NetApp.ClusterMode
{
    public class NetAppClusterModeQueryBuilder : INetAppClusterModeQueryBuilder
    {
        /// <summary>
        /// Supplies VolumesPerRequest, the page size used when grouping volume ids into requests.
        /// </summary>
        private readonly NetAppConfig _config;
        private readonly ITrace _trace;

        public NetAppClusterModeQueryBuilder(NetAppConfig config, ITrace trace)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNull(trace, nameof(trace));

            _config = config;
            _trace = trace;
        }

        /// <summary>
        /// Order matters here. The node and volume fragments must exist before BuildQueries reads
        /// them, and BuildQueries fills Query and Queries on those same objects, so the returned
        /// tuple carries both the raw fragments and the finished requests.
        /// </summary>
        public (NodeEntities, VolumeEntities) GetQueries(IEnumerable<NetAppEntity> entities)
        {
            Enforce.NotNullOrEmpty(entities, nameof(entities));

            // Throws NotSupportedException when no node has a usable name, so a list with volumes
            // but no named nodes yields no queries at all.
            var nodeEntities = GetNodeInstanceNames(entities);

            var volumeEntities = GetVolumeInstanceUuids(entities);

            BuildQueries(nodeEntities, volumeEntities);

            return (nodeEntities, volumeEntities);
        }

        /// <summary>
        /// Concatenates every named node into one string: nodes "n1" and "n2" give
        /// &lt;instance&gt;n1&lt;/instance&gt;&lt;instance&gt;n2&lt;/instance&gt;. Nodes are not
        /// paged.
        /// </summary>
        private NodeEntities GetNodeInstanceNames(IEnumerable<NetAppEntity> entities)
        {
            var nodeEntities = new NodeEntities();

            // Type must equal "node" exactly; the string comparison is case-sensitive.
            var filterNodes = entities.Where(x => x.Type == "node");
            var nodeInstances = new StringBuilder();
            foreach (var node in filterNodes)
            {
                if (string.IsNullOrEmpty(node.Name))
                {
                    // A bad node is only logged, and the loop carries on with the remaining nodes.
                    _trace.Error("Null or Empty Node Instance found in NetApp Array.");
                    continue;
                }

                nodeInstances.Append("<instance>" + node.Name + "</instance>");
            }

            // Reached when there are no node entities at all, or when every one of them lacked a
            // name.
            if (nodeInstances.Length == 0)
            {
                throw new NotSupportedException(
                    "All the node instances are null or empty for this NetApp Array, please check the configuration.");
            }

            nodeEntities.InstanceNames = nodeInstances.ToString();

            return nodeEntities;
        }

        /// <summary>
        /// Groups volume ids into pages of VolumesPerRequest entries each. With VolumesPerRequest =
        /// 3 and ids a to g, the pages hold a,b,c, then d,e,f, and finally g alone.
        /// </summary>
        private VolumeEntities GetVolumeInstanceUuids(IEnumerable<NetAppEntity> entities)
        {
            // Counts only the ids actually appended, so skipped empty ids do not shorten a page.
            var iteration = 0;

            // Unlike the node path, an empty volume list is allowed; it produces no pages and
            // therefore no volume queries.
            var filterVolumes = entities.Where(x => x.Type == "volume").ToList();

            var volumeEntities = new VolumeEntities
            {
                ListOfInstanceUuids = new List<string>()
            };

            var volumeInstances = new StringBuilder();
            foreach (var volume in filterVolumes)
            {
                if (string.IsNullOrEmpty(volume.Id))
                {
                    _trace.Error("Null or Empty Instance UUID found in NetApp Array.");
                    continue;
                }

                volumeInstances.Append("<instance-uuid>" + volume.Id + "</instance-uuid>");

                // The pre-increment makes the first id count as 1, so a page closes after exactly
                // VolumesPerRequest ids rather than one id early.
                if (!IsFullPage(++iteration))
                {
                    continue;
                }

                // The builder is cleared after each full page so the next page starts empty.
                volumeEntities.ListOfInstanceUuids.Add(volumeInstances.ToString());
                volumeInstances.Clear();
            }

            // Flushes the last partial page. When the count divides evenly, the builder is already
            // empty and nothing extra is added.
            if (volumeInstances.Length > 0)
            {
                volumeEntities.ListOfInstanceUuids.Add(volumeInstances.ToString());
            }

            return volumeEntities;
        }

        private bool IsFullPage(int iteration)
        {
            // A VolumesPerRequest of 1 puts each id in its own request.
            return iteration % _config.VolumesPerRequest == 0;
        }

        /// <summary>
        /// Reads and writes only the two entity objects passed in.
        /// </summary>
        private static void BuildQueries(NodeEntities nodeEntities, VolumeEntities volumeEntities)
        {
            // After GetNodeInstanceNames returns, the names are non-empty, so on the GetQueries
            // path the node query is always built.
            if (!string.IsNullOrEmpty(nodeEntities.InstanceNames))
            {
                // Requests processor_busy and processor_elapsed_time for processor:node;
                // NetAppPerformanceEntry reads those two counter names to compute Cpu.
                nodeEntities.Query = "<perf-object-get-instances>" +
                                     "<counters>" +
                                     "<counter>processor_busy</counter>" +
                                     "<counter>processor_elapsed_time</counter>" +
                                     "</counters>" +
                                     "<instances>" + nodeEntities.InstanceNames +
                                     "</instances>" +
                                     "<objectname>processor:node</objectname>" +
                                     "</perf-object-get-instances>";
            }

            // Queries is replaced rather than appended to, so each call yields one query per page
            // in ListOfInstanceUuids.
            volumeEntities.Queries = new List<string>();

            foreach (var volEntities in volumeEntities.ListOfInstanceUuids)
            {
                // The data, ops and latency counter names match the cases in
                // NetAppPerformanceVolumeCounters. Of the identity counters requested first, only
                // instance_uuid is read back, by NetAppPerformanceEntry as a fallback volume id.
                var query =
                    "<perf-object-get-instances>" +
                    "<counters>" +
                    "<counter>instance_name</counter>" +
                    "<counter>node_name</counter>" +
                    "<counter>instance_uuid</counter>" +
                    "<counter>vserver_name</counter>" +
                    "<counter>vserver_uuid</counter>" +
                    "<counter>parent_aggr</counter>" +
                    "<counter>cifs_read_data</counter>" +
                    "<counter>cifs_write_data</counter>" +
                    "<counter>cifs_other_data</counter>" +
                    "<counter>cifs_read_ops</counter>" +
                    "<counter>cifs_write_ops</counter>" +
                    "<counter>cifs_other_ops</counter>" +
                    "<counter>cifs_read_latency</counter>" +
                    "<counter>cifs_write_latency</counter>" +
                    "<counter>cifs_other_latency</counter>" +
                    "<counter>nfs_read_data</counter>" +
                    "<counter>nfs_write_data</counter>" +
                    "<counter>nfs_other_data</counter>" +
                    "<counter>nfs_read_ops</counter>" +
                    "<counter>nfs_write_ops</counter>" +
                    "<counter>nfs_other_ops</counter>" +
                    "<counter>nfs_read_latency</counter>" +
                    "<counter>nfs_write_latency</counter>" +
                    "<counter>nfs_other_latency</counter>" +
                    "<counter>san_read_data</counter>" +
                    "<counter>san_write_data</counter>" +
                    "<counter>san_other_data</counter>" +
                    "<counter>san_read_ops</counter>" +
                    "<counter>san_write_ops</counter>" +
                    "<counter>san_other_ops</counter>" +
                    "<counter>san_read_latency</counter>" +
                    "<counter>san_write_latency</counter>" +
                    "<counter>san_other_latency</counter>" +
                    "<counter>read_data</counter>" +
                    "<counter>write_data</counter>" +
                    "<counter>read_ops</counter>" +
                    "<counter>write_ops</counter>" +
                    "<counter>other_ops</counter>" +
                    "<counter>read_latency</counter>" +
                    "<counter>write_latency</counter>" +
                    "<counter>other_latency</counter>" +
                    "</counters>" +
                    "<instance-uuids>" +
                    volEntities +
                    "</instance-uuids>" +
                    "<objectname>volume</objectname>" +
                    "</perf-object-get-instances>";

                // Queries are added in page order, so Queries[i] covers ListOfInstanceUuids[i].
                volumeEntities.Queries.Add(query);
            }
        }
    }
}
