/*
 * Defines one row of the Glacier Vaults sheet: the vault's name, ARN, region, archive count and
 * total size.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("Glacier Vaults", false, true)]
    public class GlacierVaults
    {
        [Column("Vault Name")]
        public string VaultName { get; set; }
        /// <summary>
        /// ARN and Region use Column with no title, unlike the titled columns around them.
        /// </summary>
        [Column]
        public string ARN { get; set; }
        [Column]
        public string Region { get; set; }
        [Column("Number of Archives", DataType.Number)]
        public int NumberofArchives { get; set; }
        /// <summary>
        /// The total size is an int in MiB.
        /// </summary>
        [Column("Total Size (MiB)", DataType.Number)]
        public int TotalSizeMb { get; set; }
    }
}
