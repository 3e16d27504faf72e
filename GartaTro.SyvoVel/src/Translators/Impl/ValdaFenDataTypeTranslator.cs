/*
 * Sorts a mixed list of performance entries into the three record arrays of one ValdafenDataType:
 * disk entries into d, machine entries into s and network interface entries into n. Each entry is
 * tested against all three types separately, and an entry that matches none of them is dropped.
 * Order within each array follows the input list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.SyvoVel.CollectorApiService;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using GartaTro.SyvoVel.DataContracts.Siokit;

namespace GartaTro.SyvoVel.Translators.Impl
{
    public class ValdaFenDataTypeTranslator : IDPackDataTypeTranslator
    {
        public ValdafenDataType Translate(List<BaseEntry> entries)
        {
            var serverPerformanceDataForPublish = new List<ServerPerformanceRecordType>();
            var diskPerformanceDataForPublish = new List<DiskPerformanceRecordType>();
            var netInterfacePerformanceDataForPublish = new List<NetworkInterfacePerformanceRecordType>();

            foreach (BaseEntry entry in entries)
            {
                // The as-cast followed by the type pattern binds the entry only when it is an
                // Entry; a null entry fails every test and is skipped.
                if (entry as Entry is Entry diskPerformanceEntry)
                {
                    // Ticks are turned into a DateTime as .NET's count of 100-nanosecond
                    // intervals, with Kind left Unspecified. For example, 864000000000 ticks is
                    // exactly one day after DateTime.MinValue.
                    DiskPerformanceRecordType disk = new DiskPerformanceRecordType()
                    {
                        dev = diskPerformanceEntry.DeviceId,
                        rbps = diskPerformanceEntry.ReadBlocksPerSec,
                        wbps = diskPerformanceEntry.WriteBlocksPerSec,
                        ri = diskPerformanceEntry.ReadIops,
                        wi = diskPerformanceEntry.WriteIops,
                        rz = diskPerformanceEntry.AverageReadSizeBlocks,
                        wz = diskPerformanceEntry.AverageWriteSizeBlocks,
                        rl = diskPerformanceEntry.ReadLatency,
                        wl = diskPerformanceEntry.WriteLatency,
                        qd = diskPerformanceEntry.AverageQueueDepth,
                        ts = new DateTime(diskPerformanceEntry.Ticks)
                    };
                    diskPerformanceDataForPublish.Add(disk);
                }

                if (entry as MacEntry is MacEntry serverPerformanceEntry)
                {
                    // Page faults and saturated cores are cast to uint; in the default unchecked
                    // context a negative value wraps to a large number instead of failing.
                    var server = new ServerPerformanceRecordType()
                    {
                        mac = serverPerformanceEntry.MachineId,
                        cpu = serverPerformanceEntry.CpuUsagePercentage,
                        fm = serverPerformanceEntry.FreePhysicalMemoryKb,
                        pfs = (uint)serverPerformanceEntry.PageFaultsPerSecond,
                        sc = (uint)serverPerformanceEntry.SaturatedCoresCount,
                        ts = new DateTime(serverPerformanceEntry.Ticks)
                    };
                    serverPerformanceDataForPublish.Add(server);
                }

                if (entry as NetEntry is NetEntry netPerformanceEntry)
                {
                    // Receive and send rates are carried over in the kilobytes-per-second units of
                    // the entry.
                    var netItem = new NetworkInterfacePerformanceRecordType()
                    {
                        id = netPerformanceEntry.NetworkInterfaceId,
                        rx = netPerformanceEntry.ReceivedKbPersec,
                        tx = netPerformanceEntry.SentKbPersec,
                        ts = new DateTime(netPerformanceEntry.Ticks)
                    };
                    netInterfacePerformanceDataForPublish.Add(netItem);
                }
            }

            // Empty lists become empty arrays, not null, so s, d and n are always present even
            // when no entry of that kind was seen.
            var valdafenDataToPublish = new ValdafenDataType()
            {
                s = serverPerformanceDataForPublish.ToArray(),
                d = diskPerformanceDataForPublish.ToArray(),
                n = netInterfacePerformanceDataForPublish.ToArray()
            };

            return valdafenDataToPublish;
        }
    }
}
