namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// One installed package; both name and version may be null when the package list gave no
    /// value.
    /// </summary>
    public class SshInstalledApp
    {
        /// <summary>
        /// Name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        public string? Version { get; set; }
    }
}
