/*
 * Settings for the adaptor: the symapi database file path and a support link.
 */
namespace GartaTro.AssetType.PowerMax.Config
{
    public class PowerMaxConfig
    {
        
        public string SymApiDbBinPath { get; set; }
        public string SupportLink { get; set; }= "https://support.vendor.example/help/configuration";
    }
}
