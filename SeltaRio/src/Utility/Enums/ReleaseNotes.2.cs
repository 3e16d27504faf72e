/*
 * Pins the release-note labels to fixed values 0 to 3, with Empty at zero.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ReleaseNotes
    {
        Empty = 0,
        LimitedPreview = 1,
        Preview = 2,
        New = 3
    }
}
