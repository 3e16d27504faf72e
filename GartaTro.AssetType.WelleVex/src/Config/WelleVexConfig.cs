/*
 * Settings for one WelleVex collection; DataSource decides whether FolderPath or the Host,
 * Username and Password trio must be filled.
 */
namespace GartaTro.AssetType.WelleVex.Config
{
    public class WelleVexConfig
    {
        public WelleVexDataSource DataSource { get; set; }
        public string FolderPath { get; set; }
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
