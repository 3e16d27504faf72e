/*
 * Defines one row of the "SQL Managed Instances" sheet; each property's Column attribute gives its
 * header and whether the cell is written as a string or a number.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;


namespace GartaTro.Azure.Common.Excel.Models
{
    [Sheet("SQL Managed Instances", false, true)]
    public class SqlManagedInstance
    {
        [Column("Managed Instance Name", DataType.String)] public string Name { get; set; }
        [Column("ID", DataType.String)] public string Id { get; set; }
        [Column("State", DataType.String)] public string State { get; set; }
        [Column("Location", DataType.String)] public string Location { get; set; }
        [Column("SKU", DataType.String)] public string Sku { get; set; }
        [Column("Tier", DataType.String)] public string Tier { get; set; }
        /// <summary>
        /// A whole vCore count, stored as long.
        /// </summary>
        [Column("vCores", DataType.Number)] public long VCores { get; set; }
        /// <summary>
        /// Only this column passes extra arguments, 0 and DefaultStyleIndex.Number, so its cells
        /// get that style index.
        /// </summary>
        [Column("Storage Size (GiB)", DataType.Number, 0, DefaultStyleIndex.Number)] public double StorageGB { get; set; }
        [Column("Virtual Network Name", DataType.String)] public string VirtualNetworkName { get; set; }
        [Column("Subnet Name", DataType.String)] public string SubnetName { get; set; }
        /// <summary>
        /// The subnet is given both as a short name and as its full id, as in the VM sheet.
        /// </summary>
        [Column("Subnet ID", DataType.String)] public string SubnetId { get; set; }
        [Column("Instance Pool Name", DataType.String)] public string InstancePoolName { get; set; }
        [Column("Instance Pool Id", DataType.String)] public string InstancePoolId { get; set; }
    }
}
