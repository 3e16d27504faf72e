/*
 * Details of the connected array; the setters are internal, so outside this assembly they are
 * read-only.
 */
namespace GartaTro.AssetType.Storwize.Config
{
    public class StorwizeInformation
    {
        public string Host { get; internal set; }
        public string User { get; internal set; }
        public string[] NodeCanisters { get; internal set; }
    }
}
