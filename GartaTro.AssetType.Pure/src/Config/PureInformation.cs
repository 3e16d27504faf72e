namespace GartaTro.AssetType.Pure.Config
{
    /// <summary>
    /// The array an adaptor is connected to.
    /// </summary>
    public class PureInformation
    {
        public string Host { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
    }
}
