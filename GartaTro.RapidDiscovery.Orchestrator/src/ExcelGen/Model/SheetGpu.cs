/*
 * Defines the GPU sheet's columns through attributes, one property per column. Its property names
 * match DetailDeviceGpu's, and the numeric ones are nullable so a row can leave them empty.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("GPUs", hideGreenlines: false, excludeSheet: true)]
    public class SheetGpu
    {
        /// <summary>
        /// A bare Column attribute passes no header text, unlike the named columns such as "GPU
        /// Series".
        /// </summary>
        [Column]
        public string HostName { get; set; }

        [Column]
        public string Vendor { get; set; }

        [Column("GPU Series")]
        public string Series { get; set; }

        [Column("Name_Model")]
        public string Model { get; set; }

        [Column("Driver_Version")]
        public string DriverVersion { get; set; }

        [Column("Serial_Number")]
        public string SerialNumber { get; set; }

        [Column("GPU_BIOS_Version")]
        public string BiosVersion { get; set; }

        [Column]
        public string UniqueId { get; set; }

        /// <summary>
        /// VoltageMv, TotalMemoryBytes and PowerMaximumLimitWatts pass raw-cast data type and style
        /// arguments; the memory column uses style 14 and the two double-valued columns use 9.
        /// </summary>
        [Column("Voltage (mV)", (ExcelGeneration.Models.DataType)1, 0, (DefaultStyleIndex)9)]
        public double? VoltageMv { get; set; }

        [Column("GPU_ID")]
        public string GpuId { get; set; }

        [Column("Total_Memory (MiB)", (ExcelGeneration.Models.DataType)1, 0, (DefaultStyleIndex)14)]
        public long? TotalMemoryBytes { get; set; }

        [Column("PowerMaximumLimitWatts(W)", (ExcelGeneration.Models.DataType)1, 0, (DefaultStyleIndex)9)]
        public double? PowerMaximumLimitWatts { get; set; }
    }
}
