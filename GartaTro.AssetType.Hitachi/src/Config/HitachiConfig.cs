namespace GartaTro.AssetType.Hitachi.Config
{
    /// <summary>
    /// A folder of exported array files; IsWithPerformance adds the performance export folders.
    /// </summary>
    public class HitachiConfig
    {
        public string TargetFolderPath { get; set; }
        public bool IsWithPerformance { get; set; }
    }
}
