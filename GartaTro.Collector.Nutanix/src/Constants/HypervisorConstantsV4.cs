/*
 * Lowercase names of the two hypervisor kinds, AHV and ESXi.
 */
namespace GartaTro.Collector.Nutanix.Constants
{
    public static class HypervisorConstantsV4
    {
        public const string AhvHypervisor = "ahv";
        public const string EsxiHypervisor = "esxi";
    }
}
