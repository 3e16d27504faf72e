/*
 * Flattens collected inventory into ServerType records for publishing, one per machine in
 * Machines.MachineList and in that order. Per-machine values are copied across directly. Disks and
 * network interfaces are held in inventory-wide lists, so they are attached by matching their
 * MachineId to the machine's Id. Applications, processes and custom properties come from the
 * machine itself.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.SyvoVel.CollectorApiService;
using GartaTro.SyvoVel.DataContracts.Siokit;

namespace GartaTro.SyvoVel.Translators.Impl
{
    public class ServerTypeTranslator : IServerTypeTranslator
    {
        public ServerType[] Translate(PLog inventoryData)
        {
            List<ServerType> serversForPublish = new List<ServerType>();

            foreach(Machine machine in inventoryData.Machines.MachineList)
            {
                // Processor details come from the first CPU only, and First() throws when a
                // machine's CpuList is empty, so every machine needs at least one CPU entry.
                var cpu = machine.CpuList.First();
                // The core count assumes every socket matches the first CPU. For example, two CPUs
                // whose first reports 8 cores give sockets 2 and cores 16. Block counts are cast
                // to ulong and interface speed to long.
                var server = new ServerType()
                {
                    id = machine.Id,
                    name = machine.Name,
                    os = machine.OperatingSystem,
                    domain = machine.Domain,
                    model = machine.Model,
                    manufacturer = machine.Manufacturer,
                    serviceTag = machine.ServiceTag,
                    cluster = machine.Cluster,
                    cpu = cpu.Description,
                    clockSpeedGHz = cpu.ClockSpeedGhz,
                    cores = machine.CpuList.Count * cpu.CoresCount,
                    sockets = machine.CpuList.Count,
                    physMemKBs = machine.PhysicalMemoryKb,
                    net100Mb = machine.NetworkAdaptersCount100Mb,
                    net1Gb = machine.NetworkAdaptersCount1Gb,
                    net10Gb = machine.NetworkAdaptersCount10Gb,
                    gvmcount = machine.GuestVirtualMachineCount,
                    hostedBy = machine.HostedBy,
                    hostsVMs = machine.HostsVirtualMachines,
                    virtualServer = machine.IsVirtual,
                    nosupsatcore = machine.SaturatedCoredSupported,
                    nosupsplitlatency = machine.ReadWriteLatencyMeasurementsSupported,
                    nosupqueuedepth = machine.QueueDepthSupported,
                    App = machine.Applications.Select(application => new InstalledAppType
                    {
                        name = application.Name,
                        version = application.Version
                    }).ToArray(),
                    Disk = inventoryData.Devices.DeviceList.Where(device => device.MachineId == machine.Id).Select(
                        device => new DiskType
                        {
                            id = device.Id,
                            name = device.Name,
                            vendor = device.Vendor,
                            serialNumber = device.SerialNumber,
                            clusterId = device.ClusterId,
                            blocksUsed = (ulong)device.BlocksUsed,
                            blocks = (ulong)device.Blocks,
                            blockSize = (ulong)device.BlockSize,
                            wwn = device.Wwn,
                            hba = device.Hba
                        }).ToArray(),
                    Net = inventoryData.NetworkInterfaces.NetworkInterfaceList.Where(networkInterface => networkInterface.MachineId == machine.Id).Select(networkInterface => new NetworkInterfaceType
                    {
                        id = networkInterface.Id, name= networkInterface.Name, speed= (long)networkInterface.Speed
                    }).ToArray(),
                    Process = machine.Processes.Select(process => new RunningProcessType
                    {
                        name= process.Name, cpu= process.CpuUsagePercentage, r= process.DiskReadBytes, w= process.DiskWriteBytes, pf= (int)process.PageFaults, mem= process.MemoryUsedBytes
                    }).ToArray(),
                    Custom = machine.CustomProperties.Select(customProperty => new KeyValueType
                    {
                        name= customProperty.Name, value= customProperty.Value
                    }).ToArray()
                };
                // Each record is complete before it is added; devices or interfaces whose
                // MachineId matches no machine's Id end up in no record.
                serversForPublish.Add(server);
            }

            return serversForPublish.ToArray();
        }
    }
}
