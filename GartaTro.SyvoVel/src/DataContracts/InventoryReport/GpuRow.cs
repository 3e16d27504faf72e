/*
 * Defines one row of the GPU sheet, with server, operating system, GPU name and service tag as
 * string columns. The Name property appears under the label GPU.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.SyvoVel.DataContracts.InventoryReport
{
  [Sheet("GPU", hasHeader: false, isLore: true)]
  public class GpuRow
  {
    [Column("Server", DataType.String)]
    public string ServerName { get; set; }

    [Column("OS", DataType.String)]
    public string OperatingSystem { get; set; }

    [Column("GPU", DataType.String)]
    public string Name { get; set; }

    [Column("Service tag", DataType.String)]
    public string ServiceTag { get; set; }

  }
}
