/*
 * Details of the connected array; the setters are internal, so outside this assembly they are
 * read-only.
 */
namespace GartaTro.AssetType.ThreePar.Config
{
    public class ThreeParInformation
    {
        public string Host { get; internal set; }
        public string User { get; internal set; }
        public string Version { get; internal set; }
        public string ApiVersion { get; internal set; }
    }
}
