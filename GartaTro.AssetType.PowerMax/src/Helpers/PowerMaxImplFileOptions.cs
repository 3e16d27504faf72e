/*
 * Carries the chosen array ID together with the path of one impl file.
 */
namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxImplFileOptions
    {
        public string SelectedSymId { get; set; }
        public string ImplFilePath { get; set; }
    }
}
