/*
 * Lists five display modes for an asset type, with None at zero.
 */
namespace SeltaRio.Utility.Attributes
{
    public enum AssetTypeDisplayMode
    {
        None,
        Preview,
        LimitedPreview,
        New,
        Deprecated
    }
}
