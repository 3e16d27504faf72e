namespace GartaTro.AssetType.Hitachi.Config
{
    /// <summary>
    /// The files of the folder that the config gather collects (full paths).
    /// </summary>
    public class HitachiInformation
    {
        public string[] ValidFiles { get; set; }
    }
}
