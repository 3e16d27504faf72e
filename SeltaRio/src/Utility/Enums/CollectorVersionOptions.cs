/*
 * Collector versions. None is 0, so V1 to V3 are 1 to 3.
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
