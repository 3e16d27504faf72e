/*
 * Creates the Active Directory scan configuration modal through a single Get call.
 */
namespace SeltaRio.SyvoVel.ADScanConfiguration
{
    public interface IADScanConfigurationModalFactory
    {
        IADScanConfigurationModal Get();
    }
}
