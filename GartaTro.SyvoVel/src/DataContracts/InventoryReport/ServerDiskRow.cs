/*
 * Defines one row of the Server Disks sheet for a device. It holds the server name, capacities,
 * vendor and model, LUN type, SCSI level, vStorage support and datacenter.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.SyvoVel.DataContracts.InventoryReport
{
  [Sheet("Server Disks", hasHeader: false, isLore: true)]
  public class ServerDiskRow
  {
    [Column("Server Name(s)", DataType.String)]
    public string ServerName { get; set; }

    [Column("Device Name", DataType.String)]
    public string DeviceName { get; set; }

    /// <summary>
    /// Capacities are whole GiB stored as long, so a disk of 500.7 GiB can only be held as 500 or
    /// 501. Used and free are separate properties, and nothing here checks that they add up to
    /// capacity.
    /// </summary>
    [Column("Capacity (GiB)", DataType.Number)]
    public long CapacityGib { get; set; }

    [Column("Free Capacity (GiB)", DataType.Number)]
    public long FreeCapacityGib { get; set; }

    [Column("Used Capacity (GiB)", DataType.Number)]
    public long UsedCapacityGib { get; set; }

    [Column("Vendor", DataType.String)]
    public string Vendor { get; set; }

    [Column("Model", DataType.String)]
    public string Model { get; set; }

    [Column("Lun Type", DataType.String)]
    public string LunType { get; set; }

    /// <summary>
    /// Nullable, so a row can leave the SCSI level empty.
    /// </summary>
    [Column("SCSI Level", DataType.Number)]
    public long? ScsiLevel { get; set; }

    [Column("vStorageSupport", DataType.String)]
    public string VStorageSupport { get; set; }

    [Column("Datacenter", DataType.String)]
    public string DataCenter { get; set; }

  }
}
