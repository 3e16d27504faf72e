/*
 * Holds one instance's counters from a perf response, split into NFS, CIFS, SAN and total groups.
 * Each group is linked to the same group of the matching previous record. The constructor stores
 * the previous record and elapsed time before parsing, because the lazy getters read them when
 * they first create a group. A group exists only if at least one of its counters appears in the
 * XML, so protocols that are absent stay null.
 */
using System.Xml.Linq;

using Newtonsoft.Json;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceVolumeCounters
    {
        /// <summary>
        /// Record with the same Id from the previous entry. It is null for a new instance or the
        /// first sample, and groups built from it then report 0 rates.
        /// </summary>
        private readonly NetAppPerformanceVolumeCounters _previousRecord;
        /// <summary>
        /// Time between this sample and the previous one, passed to every group as the rate
        /// divisor.
        /// </summary>
        private readonly ulong _elapsedTime;

        /// <summary>
        /// Public fields, each null until the parser meets a counter belonging to that group.
        /// </summary>
        [JsonProperty("n")]
        public NetAppPerformanceCounters Nfs;

        [JsonProperty("c")]
        public NetAppPerformanceCounters Cifs;

        [JsonProperty("s")]
        public NetAppPerformanceCounters San;

        /// <summary>
        /// Totals across protocols, filled from the counter names that have no protocol prefix.
        /// </summary>
        [JsonProperty("a")]
        public NetAppPerformanceCounters All;

        /// <summary>
        /// The next entry matches on this Id to find its previous record. It may be null when the
        /// response carried no uuid.
        /// </summary>
        [JsonProperty("i")]
        public string Id { get; set; }

        public NetAppPerformanceVolumeCounters(string id, NetAppPerformanceVolumeCounters previous, XElement instance, ulong elapsedTime)
        {
            var ns = instance.GetDefaultNamespace();

            // Both fields must be set before ParseCounters, because the Get methods read them when
            // they create a group.
            _previousRecord = previous;
            _elapsedTime = elapsedTime;

            Id = id;

            ParseCounters(instance.Element(ns + "counters"));
        }

        /// <summary>
        /// Creates the NFS group on first use and links it to the previous record's NFS group for a
        /// baseline. Later calls return the same object, so all NFS counters land in one group.
        /// </summary>
        private NetAppPerformanceCounters GetNfs()
        {
            if (Nfs == null) Nfs = new NetAppPerformanceCounters(_previousRecord?.Nfs, _elapsedTime);
            return Nfs;
        }

        /// <summary>
        /// Same lazy creation as GetNfs, linked to the previous record's CIFS group.
        /// </summary>
        private NetAppPerformanceCounters GetCifs()
        {
            if (Cifs == null) Cifs = new NetAppPerformanceCounters(_previousRecord?.Cifs, _elapsedTime);
            return Cifs;
        }

        /// <summary>
        /// Same lazy creation as GetNfs, linked to the previous record's SAN group.
        /// </summary>
        private NetAppPerformanceCounters GetSan()
        {
            if (San == null) San = new NetAppPerformanceCounters(_previousRecord?.San, _elapsedTime);
            return San;
        }

        /// <summary>
        /// Same lazy creation as GetNfs, linked to the previous record's total group.
        /// </summary>
        private NetAppPerformanceCounters GetAll()
        {
            if (All == null) All = new NetAppPerformanceCounters(_previousRecord?.All, _elapsedTime);
            return All;
        }

        /// <summary>
        /// Each recognized name sets one raw total on the matching group and direction. Element
        /// order does not matter, and unlisted names such as instance_name or node_name are
        /// ignored.
        /// </summary>
        private void ParseCounters(XElement counters)
        {
            var ns = counters.GetDefaultNamespace();

            foreach (var element in counters.Elements())
            {
                // A missing value element becomes 0, which yields a rate of 0 because the total
                // has not grown. A non-numeric value makes ulong.Parse throw.
                var value = element.Element(ns + "value")?.Value ?? "0";
                switch (element.Element(ns + "name")?.Value)
                {
                    case "cifs_read_data": // CIFS Read Data
                        GetCifs().Reads.AbsoluteData = ulong.Parse(value);
                        break;
                    case "cifs_write_data": // CIFS Write Data
                        GetCifs().Writes.AbsoluteData = ulong.Parse(value);
                        break;
                    case "cifs_other_data": // CIFS Other Data
                        GetCifs().Other.AbsoluteData = ulong.Parse(value);
                        break;
                    case "cifs_read_ops": // CIFS Read Ops
                        GetCifs().Reads.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "cifs_write_ops": // CIFS Write Ops
                        GetCifs().Writes.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "cifs_other_ops": // CIFS Other Ops
                        GetCifs().Other.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "cifs_read_latency": // CIFS Read Latency
                        GetCifs().Reads.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "cifs_write_latency": // CIFS Write Latency
                        GetCifs().Writes.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "cifs_other_latency": // CIFS Other Latency
                        GetCifs().Other.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "nfs_read_data": // NFS Read Data
                        GetNfs().Reads.AbsoluteData = ulong.Parse(value);
                        break;
                    case "nfs_write_data": // NFS Write Data
                        GetNfs().Writes.AbsoluteData = ulong.Parse(value);
                        break;
                    case "nfs_other_data": // NFS Other Data
                        GetNfs().Other.AbsoluteData = ulong.Parse(value);
                        break;
                    case "nfs_read_ops": // NFS Read Ops
                        GetNfs().Reads.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "nfs_write_ops": // NFS Write Ops
                        GetNfs().Writes.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "nfs_other_ops": // NFS Other Ops
                        GetNfs().Other.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "nfs_read_latency": // NFS Read Latency
                        GetNfs().Reads.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "nfs_write_latency": // NFS Write Latency
                        GetNfs().Writes.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "nfs_other_latency": // NFS Other Latency
                        GetNfs().Other.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "san_read_data": // SAN Read Data
                        GetSan().Reads.AbsoluteData = ulong.Parse(value);
                        break;
                    case "san_write_data": // SAN Write Data
                        GetSan().Writes.AbsoluteData = ulong.Parse(value);
                        break;
                    case "san_other_data": // SAN Other Data
                        GetSan().Other.AbsoluteData = ulong.Parse(value);
                        break;
                    case "san_read_ops": // SAN Read Ops
                        GetSan().Reads.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "san_write_ops": // SAN Write Ops
                        GetSan().Writes.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "san_other_ops": // SAN Other Ops
                        GetSan().Other.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "san_read_latency": // SAN Read Latency
                        GetSan().Reads.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "san_write_latency": // SAN Write Latency
                        GetSan().Writes.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "san_other_latency": // SAN Other Latency
                        GetSan().Other.AbsoluteLatency = ulong.Parse(value);
                        break;
                    // The total group has no other_data counter, so All.Other keeps an
                    // AbsoluteData of 0 and its Data always reports 0.
                    case "read_data": // Total Read Data
                        GetAll().Reads.AbsoluteData = ulong.Parse(value);
                        break;
                    case "write_data": // Total Write Data
                        GetAll().Writes.AbsoluteData = ulong.Parse(value);
                        break;
                    case "read_ops": // Total Read Ops
                        GetAll().Reads.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "write_ops": // Total Write Ops
                        GetAll().Writes.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "other_ops": // Total Other Ops
                        GetAll().Other.AbsoluteOps = ulong.Parse(value);
                        break;
                    case "read_latency": // Total Read Latency
                        GetAll().Reads.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "write_latency": // Total Write Latency
                        GetAll().Writes.AbsoluteLatency = ulong.Parse(value);
                        break;
                    case "other_latency": // Total Other Latency
                        GetAll().Other.AbsoluteLatency = ulong.Parse(value);
                        break;
                }
            }
        }
    }
}
