namespace GartaTro.AssetType.WelleVex.Config
{
    public enum WelleVexDataSource
    {
        Folder,
        Host,
        // The names the collector screens give the same two sources.
        ASUP = Folder,
        SSH = Host
    }
}
