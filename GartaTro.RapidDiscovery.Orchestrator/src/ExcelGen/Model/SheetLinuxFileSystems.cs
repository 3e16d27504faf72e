/*
 * Defines one row of the "Linux File Systems" worksheet, one row per mounted file system on a
 * host. Sizes are in GiB, and usage is given as a percentage, through typed, styled Column
 * attributes.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Linux File Systems", splitSheets: false)]
    public class SheetLinuxFileSystems
    {
        /// <summary>
        /// Plain [Column] with no header text, unlike the named columns around it.
        /// </summary>
        [Column]
        public string HostName { get; set; }
        [Column("Operating System\u00A0")]
        public string OperatingSystem { get; set; }
        [Column]
        public string Filesystem { get; set; }
        [Column("Type\u00A0")]
        public string Type { get; set; }
        [Column("Size GiB", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double SizeGB { get; set; }
        [Column("Used GiB", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double UsedGB { get; set; }
        [Column("Free GiB", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double FreeGB { get; set; }
        /// <summary>
        /// UsedPercent is a double with the percent style index. It is stored as a number rather
        /// than as text with a % sign, so spreadsheet formulas can use it.
        /// </summary>
        [Column("Used %\u00A0", DataType.Number, format: DefaultStyleIndex.PercentFormat)]
        public double UsedPercent { get; set; }
        [Column("Mount\u00A0\u00A0")]
        public string Mount { get; set; }
    }
}
