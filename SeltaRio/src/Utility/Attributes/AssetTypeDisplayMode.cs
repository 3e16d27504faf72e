/*
 * Asset type display modes. None is 0 and Preview is 1, then 2, 3 and 4 follow.
 */
namespace SeltaRio.Utility.Attributes
{
    public enum AssetTypeDisplayMode
    {
        None = 0,
        Preview = 1,
        LimitedPreview,
        New,
        Deprecated,
    }
}
