/*
 * Defines the row shapes for five worksheets of a discovery report: hosts, host disks, virtual
 * machine disks, host network adapters and host storage devices. Each class's Sheet attribute
 * names its worksheet, turns autofilter off and freezes the title row. Each property's Column
 * attribute gives its heading, marks it as String or Number and gives it the General default
 * style. The classes hold no logic. The only behavior is HostDeviceRow's copy constructor, which
 * duplicates a row field by field.
 */
using System;

using GartaTro.ExcelGeneration.Attributes;
using GEN = GartaTro.ExcelGeneration.Models;
using OXML = GartaTro.ExcelGeneration.Generators;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.vCenter
{
    /// <summary>
    /// One row per host. Units differ between columns: memory is in KiB, while local, free and used
    /// capacity are in GiB. Keep the unit in each heading matched to the value a caller stores.
    /// </summary>
    [Sheet("EvteTo ESX Hosts", autofilter: false, freezeTitle: true)]
    public sealed class HostSystemRow
    {
        [Column("Host Name", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Hostname { get; set; }

        [Column("Datacenter", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Datacenter { get; set; }

        [Column("vCenter", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string VCenter { get; set; }

        [Column("Cluster", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Cluster { get; set; }

        [Column("OS", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string OperatingSystem { get; set; }

        [Column("Manufacturer", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Manufacturer { get; set; }

        [Column("Model", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Model { get; set; }

        [Column("Serial No", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Socket and core counts are long values written to Number columns. Nothing here checks
        /// that cores is at least sockets.
        /// </summary>
        [Column("CPU Sockets", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long CpuSocketCount { get; set; }

        [Column("CPU Cores", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long CpuCoreCount { get; set; }

        [Column("CPU Description", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string CpuDescription { get; set; }

        /// <summary>
        /// Both clock speeds are double values in GHz. Nothing in this class derives one from the
        /// other, so whoever fills the row sets each one separately.
        /// </summary>
        [Column("Net Clock Speed (GHz)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public double NetClockSpeedGhz { get; set; }

        [Column("CPU Clock Speed (GHz)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public double CpuClockSpeedGhz { get; set; }

        /// <summary>
        /// Thread count is held as a double, not a long, so a fractional value would reach the
        /// Number cell unchanged.
        /// </summary>
        [Column("CPU Threads", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public double CpuThreads { get; set; }

        /// <summary>
        /// Memory is in KiB, not GiB like the capacity columns. For example, a 256 GiB host is 256
        /// × 1,048,576 = 268,435,456 KiB.
        /// </summary>
        [Column("Memory (KiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public double MemoryKib { get; set; }

        /// <summary>
        /// Local, free and used capacity are independent properties. Nothing here keeps used equal
        /// to local minus free, so the caller must supply consistent values.
        /// </summary>
        [Column("Local Capacity (GiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long LocalCapacityGib { get; set; }

        [Column("Free Capacity (GiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long FreeCapacityGib { get; set; }

        [Column("Used Capacity (GiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long UsedCapacityGib { get; set; }

        [Column("Guest VM Count", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long GuestVirtualMachineCount { get; set; }

        [Column("Number of NICs", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long NicCount { get; set; }

        [Column("Number of HBAs", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long HbaCount { get; set; }

        /// <summary>
        /// Addresses get exactly three fixed string columns. Whoever builds the row decides which
        /// addresses land here and in what order, and can include at most three.
        /// </summary>
        [Column("IP1", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Ipv4Address1 { get; set; }

        [Column("IP2", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Ipv4Address2 { get; set; }

        [Column("IP3", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Ipv4Address3 { get; set; }

        [Column("Config Status", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string ConfigStatus { get; set; }

        /// <summary>
        /// Boot time is a String column, so the cell holds whatever text the caller formats, not a
        /// spreadsheet date value.
        /// </summary>
        [Column("Boot Time", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string BootTime { get; set; }
    }

    /// <summary>
    /// One row per physical disk on a host, tied to its host and cluster by name only. Capacity
    /// here is in MiB, unlike the GiB figures on the host sheet.
    /// </summary>
    [Sheet("EvteTo Host Disks", autofilter: false, freezeTitle: true)]
    public sealed class HostDiskRow
    {
        [Column("Cluster", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Cluster { get; set; }

        [Column("Host", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string HostSystemName { get; set; }

        [Column("Disk Name", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Name { get; set; }

        /// <summary>
        /// MiB as a long. For example, a 1.92 TB disk of 1,920,000,000,000 bytes is 1,831,055 MiB
        /// after integer division by 1,048,576.
        /// </summary>
        [Column("Disk Capacity (MiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long CapacityMib { get; set; }

        [Column("Disk Model", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Model { get; set; }

        [Column("Disk Vendor", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Vendor { get; set; }

        /// <summary>
        /// The SSD flag is a string, not a bool, so the cell shows exactly the text supplied, such
        /// as a yes/no word.
        /// </summary>
        [Column("SSD", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string IsSsd { get; set; }
    }

    /// <summary>
    /// One row per virtual disk. The machine's identity, power state, location and OS repeat on
    /// every disk row of the same machine.
    /// </summary>
    [Sheet("EvteTo VM Disks", autofilter: false, freezeTitle: true)]
    public sealed class VirtualMachineDiskRow
    {
        [Column("MOB ID", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string ManagedObjectId { get; set; }

        [Column("VM Name", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Name { get; set; }

        [Column("Guest Hostname", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Hostname { get; set; }

        /// <summary>
        /// Running state and power state are separate string columns. Nothing here keeps them in
        /// agreement.
        /// </summary>
        [Column("IsRunning", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string IsRunning { get; set; }

        [Column("Power State", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string PowerState { get; set; }

        [Column("InstanceUUID", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string InstanceUuid { get; set; }


        [Column("Disk", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string DiskPath { get; set; }

        /// <summary>
        /// Capacity, used and free are all MiB longs set independently. Nothing here enforces used
        /// + free = capacity.
        /// </summary>
        [Column("Capacity (MiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long CapacityMib { get; set; }

        [Column("Used (MiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long UsedCapacityMib { get; set; }

        [Column("Free (MiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long FreeCapacityMib { get; set; }

        [Column("Datacenter", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Datacenter { get; set; }

        [Column("Cluster", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Cluster { get; set; }

        [Column("vCenter", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string VCenter { get; set; }

        [Column("Host", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string HostSystemName { get; set; }

        [Column("VM OS", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string OperatingSystem { get; set; }
    }

    /// <summary>
    /// One row per physical network adapter on a host, linked to the host and cluster by their
    /// names.
    /// </summary>
    [Sheet("EvteTo Host Network Adapters", autofilter: false, freezeTitle: true)]
    public sealed class HostNetworkAdapterRow
    {
        [Column("Cluster", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Cluster { get; set; }

        [Column("Host", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string HostSystemName { get; set; }

        [Column("PNIC Name", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Name { get; set; }

        /// <summary>
        /// Speed is an int in Mb/s. For example, a 10 Gb/s adapter is stored as 10000 and a 25 Gb/s
        /// one as 25000.
        /// </summary>
        [Column("PNIC Speed (Mb/sec)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public int SpeedMpbs { get; set; }

        [Column("PNIC Vendor", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Vendor { get; set; }

        [Column("PNIC Device Name", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string DeviceName { get; set; }
    }

    /// <summary>
    /// One row per storage device seen by a host. The class can be copied through its copy
    /// constructor, so one device's values can serve as the template for another row.
    /// </summary>
    [Sheet("EvteTo Host Devices", autofilter: false, freezeTitle: true)]
    public sealed class HostDeviceRow
    {
        /// <summary>
        /// Declaring the copy constructor stops the compiler from generating a default one. This
        /// explicit parameterless constructor keeps `new HostDeviceRow()` and object-initializer
        /// creation working.
        /// </summary>
        public HostDeviceRow() { }

        /// <summary>
        /// Copies all fourteen properties one by one. The strings are immutable and the rest are
        /// value types, so the copy shares no mutable state with the source. A null argument throws
        /// at the first property read. A property added to the class must also be added here, or
        /// copies leave it at its default value.
        /// </summary>
        public HostDeviceRow(HostDeviceRow original)
        {
            HostSystemName = original.HostSystemName;
            Name = original.Name;
            Type = original.Type;
            CapacityGib = original.CapacityGib;
            FreeCapacityGib = original.FreeCapacityGib;
            UsedCapacityGib = original.UsedCapacityGib;
            Vendor = original.Vendor;
            Model = original.Model;
            LunType = original.LunType;
            ScsiLevel = original.ScsiLevel;
            VStorageSupport = original.VStorageSupport;
            Datacenter = original.Datacenter;
            VCenterVersion = original.VCenterVersion;
            VirtualMachinesCount = original.VirtualMachinesCount;
        }

        [Column("Server Name", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string HostSystemName { get; set; }

        [Column("Device Name", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Name { get; set; }

        [Column("Device Type", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Type { get; set; }

        [Column("Capacity (GiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long CapacityGib { get; set; }

        [Column("Free Capacity (GiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long FreeCapacityGib { get; set; }

        [Column("Used Capacity (GiB)", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long UsedCapacityGib { get; set; }

        [Column("Vendor", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Vendor { get; set; }

        [Column("Model", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Model { get; set; }

        [Column("Lun Type", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string LunType { get; set; }

        /// <summary>
        /// Nullable, so a device with no reported SCSI level stays distinct from level 0.
        /// </summary>
        [Column("SCSI Level", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public int? ScsiLevel { get; set; }

        [Column("vStorageSupport", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string VStorageSupport { get; set; }

        [Column("Datacenter", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string Datacenter { get; set; }

        /// <summary>
        /// The column headed "vCenter" is filled from the property named VCenterVersion. The
        /// heading and the property name describe it differently, so check which value callers
        /// actually store before renaming either.
        /// </summary>
        [Column("vCenter", GEN.DataType.String, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public string VCenterVersion { get; set; }

        /// <summary>
        /// Count of virtual machines on the device, a long written to a Number column. The copy
        /// constructor carries it over along with the other properties.
        /// </summary>
        [Column("VM Count", GEN.DataType.Number, defaultStyleIdx: OXML.DefaultStyleIndex.General)]
        public long VirtualMachinesCount { get; set; }
    }
}
