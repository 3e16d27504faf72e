/*
 * Pairs the dialog with a new view model, so each call gives an independent window and state.
 */
namespace SeltaRio.SyvoVel.ADScanConfiguration
{
    using Impl;
    public class ADScanConfigurationModalFactory : IADScanConfigurationModalFactory
    {
        public IADScanConfigurationModal Get()
        {
            return new ADScanConfigurationModal(new ADScanConfigurationViewModel());
        }
    }
}
