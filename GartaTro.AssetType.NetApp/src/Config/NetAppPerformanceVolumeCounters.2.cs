/*
 * Holds the counters of one volume instance from a perf-object-get-instances response, split into
 * CIFS, NFS, SAN and total groups. Each group has read, write and other values. The constructor
 * stores the previous record and the elapsed time first, then walks the counters element and
 * routes each named value into the right group's running totals. Groups are created lazily, so a
 * protocol with no counters in the response stays null. Each new group is tied to the same group
 * of the previous record, so its rates come out as deltas.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Linq;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceVolumeCounters
    {
        /// <summary>
        /// The record for the same volume id in the previous sample, or null; each group created
        /// here borrows its matching group from it.
        /// </summary>
        readonly NetAppPerformanceVolumeCounters _previousRecord;
        /// <summary>
        /// Handed down to every group as the divisor for the data and ops rates.
        /// </summary>
        readonly ulong _elapsedTime;

        #region Transmitable Properties

        /// <summary>
        /// The next sample uses this id to find this record; it is null when the response carried
        /// no uuid.
        /// </summary>
        [JsonProperty("i")]
        public string Id { get; set; }

        /// <summary>
        /// These are public fields, not properties, and each stays null until ParseCounters meets a
        /// counter for that protocol.
        /// </summary>
        [JsonProperty("n")]
        public NetAppPerformanceCounters Nfs;

        [JsonProperty("c")]
        public NetAppPerformanceCounters Cifs;

        [JsonProperty("s")]
        public NetAppPerformanceCounters San;

        [JsonProperty("a")]
        public NetAppPerformanceCounters All;

        #endregion 

        /// <summary>
        /// The first counter of a protocol builds its group and links it to the previous record's
        /// group for that protocol, or to none if that record lacked it. Later counters reuse the
        /// same group.
        /// </summary>
        private NetAppPerformanceCounters GetNfs()
        {
            if(Nfs == null)
            {
                Nfs = new NetAppPerformanceCounters(_previousRecord?.Nfs, _elapsedTime);
            }

            return Nfs;
        }
        private NetAppPerformanceCounters GetCifs()
        {
            if (Cifs == null)
            {
                Cifs = new NetAppPerformanceCounters(_previousRecord?.Cifs, _elapsedTime);
            }

            return Cifs;
        }
        private NetAppPerformanceCounters GetSan()
        {
            if (San == null)
            {
                San = new NetAppPerformanceCounters(_previousRecord?.San, _elapsedTime);
            }

            return San;
        }
        private NetAppPerformanceCounters GetAll()
        {
            if (All == null)
            {
                All = new NetAppPerformanceCounters(_previousRecord?.All, _elapsedTime);
            }

            return All;
        }
        /// <summary>
        /// The previous record and elapsed time must be set before ParseCounters runs, because the
        /// lazy group creators read them.
        /// </summary>
        public NetAppPerformanceVolumeCounters(string id, NetAppPerformanceVolumeCounters previous, XElement instance, ulong elapsedTime)
        {
            var ns = instance.GetDefaultNamespace();

            _previousRecord = previous;
            _elapsedTime = elapsedTime;
            Id = id;

            // The instance must contain a counters element; without one, ParseCounters receives
            // null and throws.
            ParseCounters(instance.Element(ns + "counters"));
        }

        private void ParseCounters(XElement counters)
        {
            var ns = counters.GetDefaultNamespace();
            foreach (XElement dataElements in counters.Elements())
            {
                // A counter with no value element is treated as 0 rather than skipped.
                var counterValue = dataElements.Element(ns + "value")?.Value ?? "0";

                // Each name sets one total, and if a name repeats the last value wins. A value
                // that is not an unsigned integer makes Parse throw and stops the whole record.
                switch (dataElements.Element(ns + "name")?.Value)
                {
                    //CIFS
                    case "cifs_read_data":
                        // Data, ops and latency totals are kept separately; Cifs.Reads, for
                        // example, gets cifs_read_data, cifs_read_ops and cifs_read_latency and so
                        // yields all three rates.
                        GetCifs().Reads.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "cifs_write_data":
                        GetCifs().Writes.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "cifs_other_data":
                        GetCifs().Other.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "cifs_read_ops":
                        GetCifs().Reads.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "cifs_write_ops":
                        GetCifs().Writes.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "cifs_other_ops":
                        GetCifs().Other.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "cifs_read_latency":
                        GetCifs().Reads.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "cifs_write_latency":
                        GetCifs().Writes.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "cifs_other_latency":
                        GetCifs().Other.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;

                    //NFS
                    case "nfs_read_data":
                        // NFS follows the CIFS mapping name for name.
                        GetNfs().Reads.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "nfs_write_data":
                        GetNfs().Writes.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "nfs_other_data":
                        GetNfs().Other.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "nfs_read_ops":
                        GetNfs().Reads.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "nfs_write_ops":
                        GetNfs().Writes.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "nfs_other_ops":
                        GetNfs().Other.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "nfs_read_latency":
                        GetNfs().Reads.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "nfs_write_latency":
                        GetNfs().Writes.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "nfs_other_latency":
                        GetNfs().Other.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;

                    //SAN
                    case "san_read_data":
                        // SAN fills the same nine slots in its own group.
                        GetSan().Reads.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "san_write_data":
                        GetSan().Writes.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "san_other_data":
                        GetSan().Other.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "san_read_ops":
                        GetSan().Reads.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "san_write_ops":
                        GetSan().Writes.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "san_other_ops":
                        GetSan().Other.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "san_read_latency":
                        GetSan().Reads.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "san_write_latency":
                        GetSan().Writes.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "san_other_latency":
                        GetSan().Other.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;

                    //Total
                    case "read_data":
                        // The total group has no other_data case, so All.Other keeps AbsoluteData
                        // at 0 and its Data rate reads 0, while its ops and latency are filled.
                        GetAll().Reads.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "write_data":
                        GetAll().Writes.AbsoluteData = UInt64.Parse(counterValue);
                        break;
                    case "read_ops":
                        GetAll().Reads.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "write_ops":
                        GetAll().Writes.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "other_ops":
                        GetAll().Other.AbsoluteOps = UInt64.Parse(counterValue);
                        break;
                    case "read_latency":
                        GetAll().Reads.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "write_latency":
                        GetAll().Writes.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    case "other_latency":
                        GetAll().Other.AbsoluteLatency = UInt64.Parse(counterValue);
                        break;
                    // Unlisted names, including the identity counters the volume query requests,
                    // fall through here with no effect.
                    default:
                        break;
                }
            }
        }
    }
}
