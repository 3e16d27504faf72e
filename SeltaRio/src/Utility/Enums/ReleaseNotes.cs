/*
 * Release note kinds. Empty is 0 and the default.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ReleaseNotes
    {
        Empty,
        LimitedPreview,
        Preview,
        New
    }
}
