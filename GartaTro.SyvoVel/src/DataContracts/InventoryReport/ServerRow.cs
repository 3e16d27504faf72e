/*
 * Defines one row of the Servers sheet, with identity, CPU, memory, local storage and service tag
 * columns. Numeric columns are declared DataType.Number and string columns DataType.String.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.SyvoVel.DataContracts.InventoryReport
{
  [Sheet("Servers", hasHeader: false, isLore: true)]
  public sealed class ServerRow
  {
    [Column("Server Name(s)", DataType.String)]
    public string Name { get; set; }

    [Column("OS", DataType.String)]
    public string OperatingSystem { get; set; }

    [Column("Manufacturer", DataType.String)]
    public string Manufacturer { get; set; }

    [Column("Model", DataType.String)]
    public string Model { get; set; }

    [Column("CPU Sockets", DataType.Number)]
    public long Sockets { get; set; }

    [Column("CPU Cores", DataType.Number)]
    public long Cores { get; set; }

    [Column("CPU Description", DataType.String)]
    public string CpuDescription { get; set; }

    /// <summary>
    /// Clock speeds are double GHz values, so 2.4 GHz is held as is. The two speed columns are
    /// separate properties, and neither is derived from the other here.
    /// </summary>
    [Column("Net Clock Speed (GHz)", DataType.Number)]
    public double NetClockSpeedGhz { get; set; }

    [Column("CPU Clock Speed (GHz)", DataType.Number)]
    public double CpuGhz { get; set; }

    /// <summary>
    /// Memory is a double in KiB, unlike the whole-GiB long capacity columns below; for example, 16
    /// GiB is 16777216 KiB.
    /// </summary>
    [Column("Memory (KiB)", DataType.Number)]
    public double PhysicalMemoryKib { get; set; }

    [Column("Local Capacity (GiB)", DataType.Number)]
    public long LocalCapacityGib { get; set; }

    [Column("Free Capacity (GiB)", DataType.Number)]
    public long FreeCapacityGib { get; set; }

    [Column("Used Capacity (GiB)", DataType.Number)]
    public long UsedCapacityGib { get; set; }

    [Column("Service Tag", DataType.String)]
    public string ServiceTag { get; set; }
  }
}
