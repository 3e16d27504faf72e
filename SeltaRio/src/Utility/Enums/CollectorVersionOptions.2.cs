/*
 * Lists collector versions V1 to V3, numbered 1 to 3 after None.
 */
namespace SeltaRio.Utility.Enums
{
    public enum CollectorVersionOptions
    {
        None,
        V1,
        V2,
        V3
    }
}
