/*
 * Plain settable records for the disk side of a Linux host: block devices read from a sys folder,
 * their partitions, device-mapper and LVM volumes and groups, mounted file systems, PowerPath
 * paths and multipath candidates. Only three constructors and one copy method hold logic, and they
 * build device paths by joining strings. Objects point at each other through properties such as
 * Partitions, SlaveBlockDevices and LinuxDeviceReference. Nothing here fills those links, so each
 * stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Disk
{

    /// <summary>
    /// Groups the targets that one reference can resolve to. Nothing here fills them, so any or all
    /// of them may be null, and DmMapper starts false.
    /// </summary>
    public class LinuxDeviceReference
    {
        public bool DmMapper { get; set; }
        public LinuxPartition Partition { get; set; }
        public SysBlockDevice SysBlockDevice { get; set; }
        public LvmVolume LvmVolume { get; set; }
    }

    public class LinuxPartition
    {
        public string Partition { get; set; }
        public ulong Size { get; set; }

        public bool Accounted { get; set; }

        public bool Slave { get; set; }

        public string DevPath { get; set; }
        public string StatPath { get; set; }

        /// <summary>
        /// Device name of the disk that holds the partition.
        /// </summary>
        public string ParentDevice { get; set; }

        /// <summary>
        /// Stat and device paths are built from the names alone and ParentDevice from the parent,
        /// so Size, Accounted and Slave stay at their defaults until set.
        /// </summary>
        public LinuxPartition(string block, string partition, SysBlockDevice parent)
        {
            Slave = false;
            // A null parent leaves ParentDevice null instead of throwing.
            ParentDevice = parent?.Device;
            // For block "/sys/block/sda" and partition "sda1", this gives StatPath
            // "/sys/block/sda/sda1/stat" and DevPath "/dev/sda1".
            StatPath = block + "/" + partition + "/stat";
            DevPath = "/dev/" + partition;
            Partition = partition;
        }
    }

    public class LinuxSysStatsDisk
    {
        public string DevName { get; set; }
        public string Path { get; set; }
        public string DevPath { get; set; }
        public UInt64 Blocks { get; set; }
        public UInt64 Used { get; set; }
    }

    public class SysBlockDevice
    {
        public string Device { get; set; }

        public string DevPath { get; set; }
        public string Block { get; set; }
        public string StatPath { get; set; }
        public string DmName { get; set; }

        public List<string> Slaves { get; set; }

        public UInt64 Size { get; set; }

        /// <summary>
        /// Bytes per unit of Size.
        /// </summary>
        public UInt64 BlockSizeBytes { get; set; }

        public UInt64 Used { get; set; }

        public bool Slave { get; set; }

        public List<LinuxPartition> Partitions { get; set; }

        public bool PartitionOrLvmHasFileSystem { get; set; }

        public bool UseDmName { get; set; }

        public SysBlockDevice SingleSlave { get; set; }

        public SysBlockDevice UnderlyingBlockDevice { get; set; }

        public List<SysBlockDevice> SlaveBlockDevices { get; set; }

        public string DmUuid { get; set; }

        public string SerialNumber { get; set; }

        public bool IsPhysicalVolume { get; set; }

        public bool XenSr { get; set; }

        public bool Valid { get; set; }

        /// <summary>
        /// Leaves every string and list null and every number zero; Copy starts from this form and
        /// fills fields one by one.
        /// </summary>
        public SysBlockDevice() { }

        /// <summary>
        /// For sysFolder "/sys" and entry "sda", this gives DevPath "/dev/sda", Block
        /// "/sys/block/sda" and StatPath "/sys/block/sda/stat". Slaves, Partitions and
        /// SlaveBlockDevices are not created, so callers must assign them before adding items.
        /// </summary>
        public SysBlockDevice(string sysFolder, string entry)
        {
            Device = entry;
            DevPath = "/dev/" + Device;
            Block = sysFolder + "/block/" + Device;
            StatPath = sysFolder + "/block/" + Device + "/stat";
        }
    }

    public static class SysBlockDeviceExtensions
    {
        /// <summary>
        /// Shallow copy of names, paths, sizes and flags only. DmName, DmUuid, BlockSizeBytes,
        /// Slaves, Partitions, SingleSlave, UnderlyingBlockDevice and SlaveBlockDevices stay at
        /// their defaults, so the copy is detached from other devices and partitions. A null
        /// original throws NullReferenceException on the first property read.
        /// </summary>
        public static SysBlockDevice Copy(this SysBlockDevice original)
        {
            return new SysBlockDevice()
            {
                Device = original.Device,
                DevPath = original.DevPath,
                Block = original.Block,
                StatPath = original.StatPath,
                Valid = original.Valid,
                Size = original.Size,
                Used = original.Used,
                Slave = original.Slave,
                PartitionOrLvmHasFileSystem = original.PartitionOrLvmHasFileSystem,
                UseDmName = original.UseDmName,
                SerialNumber = original.SerialNumber,
                XenSr = original.XenSr,
                IsPhysicalVolume = original.IsPhysicalVolume
            };
        }

    }

    public class LinuxMountedFileSystem
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Mount { get; set; }

        public UInt64 Size { get; set; }

        public UInt64 Used { get; set; }

        public UInt64 Available { get; set; }
    }

    public class LvmVolumeGroup
    {
        public string Name { get; set; }

        public string Uuid { get; set; }

        public List<LvmVolume> LogicalVolumes { get; set; }

        public List<LvmPhysicalVolume> PhysicalVolumes { get; set; }

        public UInt64 Used { get; set; }

        public UInt64 PeSize { get; set; }
    }

    public class LvmVolume
    {
        public string Name { get; set; }

        public string MapsToDm { get; set; }

        public UInt64 Used { get; set; }

        public UInt64 Size { get; set; }

        public string Uuid { get; set; }

        public string Path { get; set; }
    }

    public class LvmPhysicalVolume
    {
        public string Name { get; set; }

        public string Uuid { get; set; }
        public ulong Total { get; set; }

        public ulong Free { get; set; }
    }

    /// <summary>
    /// Every attribute is kept as a string with no parsing, and Paths is null until assigned.
    /// </summary>
    public class PowerPathConfig
    {
        public string PseudoName { get; set; }
        public string UnityId { get; set; }
        public string SymmetrixId { get; set; }
        public string LogicalDeviceId { get; set; }
        public string DeviceWwn { get; set; }
        public string State { get; set; }
        public string Policy { get; set; }
        public string QueueIos { get; set; }
        public string Protocol { get; set; }
        public string OwnerDefault { get; set; }
        public string OwnerCurrent { get; set; }
        public string ArrayFailoverMode { get; set; }
        public List<PowerPathPath> Paths { get; set; }
    }

    public class PowerPathPath
    {
        public string HostNo { get; set; }
        public string HostHwPath { get; set; }
        public string HostIoPaths { get; set; }
        public string StorInterfaceAttr { get; set; }
        public string StorInterface { get; set; }
        public string IoPathMode { get; set; }
        public string IoPathState { get; set; }
        public string StatsQios { get; set; }
        public string StatsErrors { get; set; }
    }

    public class RawDeviceMultiPathCandidate
    {
        public List<SysBlockDevice> List { get; set; }

        public ulong Size { get; set; }

        /// <summary>
        /// List is always null at this point, so the constructor creates it holding exactly the
        /// given device, even a null one. Size stays zero until a caller sets it.
        /// </summary>
        public RawDeviceMultiPathCandidate(SysBlockDevice sysBlockDevice)
        {
            if (List == null)
            {
                List = new List<SysBlockDevice>();
            }

            List.Add(sysBlockDevice);
            
        }
    }

    public class SysFsInfo
    {
        public ulong Blocks { get; set; }
        public ulong Used { get; set; }
        public ulong Available { get; set; }
        public string MountOn { get; set; }
    }
}
