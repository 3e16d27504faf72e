/*
 * Distinguishes local from shared disks; LOCAL_DISK is the zero default.
 */
namespace SeltaRio.Utility.Enums
{
    public enum DiskType
    {
        LOCAL_DISK,
        SHARED_DISK
    }
}
