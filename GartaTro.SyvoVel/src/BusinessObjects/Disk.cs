/*
 * Describes a physical disk with its partitions and logical disks. It has a copy constructor
 * alongside an empty one.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.BusinessObjects
{
  public class Disk
  {
    /// <summary>
    /// Copies each property in turn. Partitions and LogicalDisks are copied by reference, so the
    /// copy shares the same sequences with the source. A null diskToCopy throws
    /// NullReferenceException.
    /// </summary>
    public Disk(Disk diskToCopy)
    {
      Id = diskToCopy.Id;
      Model = diskToCopy.Model;
      Manufacturer = diskToCopy.Manufacturer;
      Index = diskToCopy.Index;
      Size = diskToCopy.Size;
      SerialNumber = diskToCopy.SerialNumber;
      MediaLoaded = diskToCopy.MediaLoaded;
      Status = diskToCopy.Status;
      Partitions = diskToCopy.Partitions;
      LogicalDisks = diskToCopy.LogicalDisks;
    }

    public Disk()
    {

    }

    public string Id { get; set; }
    public string Model { get; set; }
    public string Manufacturer { get; set; }
    public int Index { get; set; }
    public long Size { get; set; }
    public string SerialNumber { get; set; }
    public bool MediaLoaded { get; set; }
    public string Status { get; set; }
    public IEnumerable<DiskPartition> Partitions { get; set; }
    public IEnumerable<LogicalDisk> LogicalDisks { get; set; }
  }
}
