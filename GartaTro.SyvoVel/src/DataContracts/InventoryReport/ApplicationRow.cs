/*
 * Defines one row of the Applications sheet, mapping server name, software title and operating
 * system to string columns through the ExcelGeneration Sheet and Column attributes.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.SyvoVel.DataContracts.InventoryReport
{
  [Sheet("Applications", hasHeader: false, isLore: true)]
  public class ApplicationRow
  {
    [Column("Server Name", DataType.String)]
    public string ServerName { get; set; }

    [Column("Software Title", DataType.String)]
    public string SoftwareTitle { get; set; }

    [Column("OS", DataType.String)]
    public string OperatingSystem { get; set; }
  }
}
