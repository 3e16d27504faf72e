/*
 * Top-level collector groups. None is 0 and the default.
 */
namespace SeltaRio.Utility.Enums {
    public enum CollectionCategory {
        None,
        ServerAndCloud,
        Storage,
        DataProtection,
        File,
        Workloads,
    }
}
