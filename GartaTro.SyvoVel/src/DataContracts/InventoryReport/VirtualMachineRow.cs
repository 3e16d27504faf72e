/*
 * Defines one row of the VMs sheet for a guest virtual machine. It covers identity, power and
 * connection state, guest OS, CPU and memory, guest and virtual disk usage, tools version, and
 * placement by datacenter, cluster and hypervisor. It also holds up to four guest IPs, boot time
 * and disk and NIC counts.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.SyvoVel.DataContracts.InventoryReport
{
  [Sheet("VMs", hasHeader: false, isLore: true)]
  public class VirtualMachineRow
  {
    /// <summary>
    /// An explicit parameterless constructor, so a row can be created empty and then filled
    /// property by property.
    /// </summary>
    public VirtualMachineRow()
    {
    }

    /// <summary>
    /// Every Column here is declared DataType.String, including the bool, int and long properties,
    /// so the attribute's type does not follow the C# type.
    /// </summary>
    [Column("Guest VM Name", DataType.String)]
    public string VmName { get; set; }

    [Column("Guest Hostname", DataType.String)]
    public string GuestHostname { get; set; }

    [Column("Is Running", DataType.String)]
    public bool IsRunning { get; set; }

    [Column("Power State", DataType.String)]
    public string PowerState { get; set; }

    [Column("UUID", DataType.String)]
    public string Uuid { get; set; }

    [Column("InstanceUUID", DataType.String)]
    public string InstanceUuid { get; set; }

    [Column("Guest VM OS", DataType.String)]
    public string GuestVmOs { get; set; }

    [Column("VMClassification", DataType.String)]
    public string VmClassification { get; set; }

    [Column("Virtual CPU", DataType.String)]
    public int VirtualCpu { get; set; }

    /// <summary>
    /// Memory columns are in bytes while disk columns are in MiB: 4 GiB of memory is 4294967296
    /// bytes, while a 4 GiB disk is 4096 MiB.
    /// </summary>
    [Column("Provisioned Memory (Bytes)", DataType.String)]
    public long ProvisionedMemoryBytes { get; set; }

    [Column("Used Memory (active) (Bytes)", DataType.String)]
    public long UsedMemoryActiveBytes { get; set; }

    [Column("Consumed Memory (Bytes)", DataType.String)]
    public long ConsumedMemoryBytes { get; set; }

    [Column("Guest VM Disk Capacity (MiB)", DataType.String)]
    public long GuestVmDiskCapacityMiB { get; set; }

    [Column("Guest VM Disk Used (MiB)", DataType.String)]
    public long GuestVmDiskUsedMiB { get; set; }

    /// <summary>
    /// Occupancy is kept as a string, not a number.
    /// </summary>
    [Column("Guest VM % Occupancy", DataType.String)]
    public string GuestVmPercentOccupancy { get; set; }

    [Column("Virtual Disk Size (MiB)", DataType.String)]
    public long VirtualDiskSizeMiB { get; set; }

    [Column("Virtual Disk Used (MiB", DataType.String)]
    public long VirtualDiskUsedMiB { get; set; }

    [Column("EvteTo Tools Version", DataType.String)]
    public string EvtetoToolsVersion { get; set; }

    [Column("Connection State", DataType.String)]
    public string ConnectionState { get; set; }

    [Column("Template", DataType.String)]
    public bool Template { get; set; }

    [Column("Unshared (MiB)", DataType.String)]
    public long UnsharedMiB { get; set; }

    [Column("Datacenter", DataType.String)]
    public string Datacenter { get; set; }

    [Column("Cluster", DataType.String)]
    public string Cluster { get; set; }

    [Column("Hypervisor", DataType.String)]
    public string Hypervisor { get; set; }

    /// <summary>
    /// Guest IPs have four fixed slots, so a fifth address has no column.
    /// </summary>
    [Column("Guest IP1", DataType.String)]
    public string GuestIp1 { get; set; }

    [Column("Guest IP2", DataType.String)]
    public string GuestIp2 { get; set; }

    [Column("Guest IP3", DataType.String)]
    public string GuestIp3 { get; set; }

    [Column("Guest IP4", DataType.String)]
    public string GuestIp4 { get; set; }

    [Column("Boot Time", DataType.String)]
    public string BootTime { get; set; }

    [Column("Disks", DataType.String)]
    public int Disks { get; set; }

    [Column("NICs", DataType.String)]
    public int NiCs { get; set; }
  }
}
