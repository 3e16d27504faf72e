/*
 * Answers whether a collection type allows more than one folder; it returns false for every value.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public static class FolderSelectionHelper
    {
        public static bool CanHaveMultipleFolders(CollectionType value)
        {
            return false;
        }
    }
}
