/*
 * Defines one row of the "Storage Accounts" sheet: five text columns whose Column attributes set
 * each header, with no numeric cells.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Azure.Common.Excel.Models
{
    /// <summary>
    /// The sheet takes the same false and true flags as the other sheet models here.
    /// </summary>
    [Sheet("Storage Accounts", false, true)]
    public class StorageAccount
    {
        [Column("Storage Account Name", DataType.String)] public string Name { get; set; }
        [Column("Storage Account ID", DataType.String)] public string Id { get; set; }
        [Column("Location", DataType.String)] public string Location { get; set; }
        [Column("Kind", DataType.String)] public string Kind { get; set; }
        [Column("SKU", DataType.String)] public string Sku { get; set; }
    }
}
