/*
 * Gathering options holding one duration in whole, unsigned seconds.
 */
namespace GartaTro.AssetType.Dossier.Config
{
    public class DossierGatherOptions
    {        
        public uint DurationInSeconds { get; set; }
    }
}
