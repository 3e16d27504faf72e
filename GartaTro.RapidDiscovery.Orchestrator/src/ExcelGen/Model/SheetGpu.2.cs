/*
 * Declares the columns of the GPUs worksheet through attributes, where each public property
 * carries a header, data type and style. It covers the GPU detail record's fields except Count and
 * Sku. Its numeric properties are nullable, so a missing reading can be left null.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("GPUs", false, true)]
    public class SheetGpu
    {
        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string HostName { get; set; }

        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string Vendor { get; set; }

        [Column("GPU Series", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string Series { get; set; }

        [Column("Name_Model", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string Model { get; set; }

        [Column("Driver_Version", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string DriverVersion { get; set; }

        [Column("Serial_Number", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string SerialNumber { get; set; }

        [Column("GPU_BIOS_Version", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string BiosVersion { get; set; }

        [Column(null, DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string UniqueId { get; set; }


        /// <summary>
        /// Voltage is held as a double, uses the integer style, and its header names millivolts.
        /// </summary>
        [Column("Voltage (mV)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public double? VoltageMv { get; set; }

        [Column("GPU_ID", DataType.InlineString, 0, DefaultStyleIndex.Default)]
        public string GpuId { get; set; }

        /// <summary>
        /// Uses the Bytes style index rather than Integer, unlike the other numeric columns here.
        /// </summary>
        [Column("Total_Memory (MiB)", DataType.Number, 0, DefaultStyleIndex.Bytes)]
        public long? TotalMemoryBytes { get; set; }

        /// <summary>
        /// The power limit is nullable like the other numbers, so a missing value can be left null.
        /// </summary>
        [Column("PowerMaximumLimitWatts(W)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public double? PowerMaximumLimitWatts { get; set; }
    }


}
