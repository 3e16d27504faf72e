namespace GartaTro.AssetType.WelleVex.Config
{
    public enum WelleVexDataSource
    {
        Folder,
        Host
    }
}
