/*
 * Defines one row of the "Hyper-V VMs" worksheet: a virtual machine together with its host and
 * cluster. Column attributes give each property its header, and the numeric columns are typed
 * Number with integer or two-decimal styles. The class holds data only.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Hyper-V VMs", splitSheets: false)]
    public class SheetHyperVVMs
    {
        [Column("Hyper-V Host\u00A0")]
        public string HyperVHost { get; set; }
        [Column("Hyper-V Cluster")]
        public string HyperVCluster { get; set; }
        [Column("VM Name")]
        public string VMName { get; set; }
        [Column("VM UUID")]
        public string VMUUID { get; set; }
        [Column("VM Operating System")]
        public string VMOperatingSystem { get; set; }
        /// <summary>
        /// Unlike the nullable counts on the Discovered sheet, the numeric VM columns are
        /// non-nullable, so an unset value is written as 0 rather than left empty.
        /// </summary>
        [Column("VM vCPUs\u00A0", DataType.Number, format: DefaultStyleIndex.IntegerFormat)]
        public int VMvCPUs { get; set; }
        [Column("VM vMem GiB\u00A0", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double VMvMemGB { get; set; }
        [Column("VM Disk Size GiB", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double VMDiskSizeGB { get; set; }
        [Column("VM Disk Used GiB", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double VMDiskUsedGB { get; set; }
        /// <summary>
        /// A bool with no DataType given, unlike the numeric columns, which declare Number
        /// explicitly.
        /// </summary>
        [Column("VM Is Running\u00A0")]
        public bool VMIsRunning { get; set; }
    }
}
