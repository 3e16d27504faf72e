/*
 * How the collector is driven. None is 0 and the default.
 */
namespace SeltaRio.Utility.Classes
{
    public enum CollectorMode
    {
        None,
        Manual,
        PreConfig,
        Automatic
    }
}
