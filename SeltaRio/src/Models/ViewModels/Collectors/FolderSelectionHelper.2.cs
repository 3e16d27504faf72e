/*
 * Reports whether a collection type allows several folders; it returns false for every
 * CollectionType value.
 */
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Attributes;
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
