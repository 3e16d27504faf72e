/*
 * Disk scope. LOCAL_DISK is 0 and therefore the default.
 */
namespace SeltaRio.Utility.Enums
{
    public enum DiskType
    {
        LOCAL_DISK,
        SHARED_DISK
    }
}
