/*
 * Lists collection categories, with None at zero before five real categories.
 */
namespace SeltaRio.Utility.Enums
{
    public enum CollectionCategory
    {
        None,
        ServerAndCloud,
        Storage,
        DataProtection,
        File,
        Workloads
    }
}
