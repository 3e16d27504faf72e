/*
 * Holds one GPU's details for a host as plain settable properties with no logic of their own. Its
 * property names match SheetGpu's. SheetGpu has no Count or Sku, and it makes the numeric values
 * nullable.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceGpu
    {
        public string HostName { get; set; }
        public int Count { get; set; }

        public string Vendor { get; set; }

        public string Series { get; set; }

        public string Model { get; set; }

        public string Sku { get; set; }

        public string DriverVersion { get; set; }

        public string SerialNumber { get; set; }

        public string BiosVersion { get; set; }

        public string UniqueId { get; set; }

        public double VoltageMv { get; set; }

        public string GpuId { get; set; }

        public long TotalMemoryBytes { get; set; }

        public double PowerMaximumLimitWatts { get; set; }

    }
}
