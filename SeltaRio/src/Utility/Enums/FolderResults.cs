/*
 * The outcome of adding a folder to the file-system scan, and the text the import summary shows for
 * it; FileSystemSelectViewModel.AddPath and FileSystemSelectService use it.
 */
namespace Collector.UI.Common.Enum
{
    public enum FolderResults
    {
        Success,
        Valid,
        InValid,
        Duplicate,
        MaxPaths,
        MaximumLimit,
        PathError,
        BadCredentials,
        MissingCredentials,
        FailedInvalidPath,
        FailedAlreadySelected,
        FailedCanceled,
        FailedInvalidCredential,
        FailedAccessIsDenied
    }

    /// <summary>
    /// The text the import summary shows for each path's outcome.
    /// </summary>
    public static class FolderResultsHelper
    {
        public static string GetStatusMessage(FolderResults result)
        {
            switch (result)
            {
                case FolderResults.Success:
                case FolderResults.Valid:
                    return "Path added";
                case FolderResults.Duplicate:
                case FolderResults.FailedAlreadySelected:
                    return "Path already selected";
                case FolderResults.MaxPaths:
                case FolderResults.MaximumLimit:
                    return "Limit of paths reached";
                case FolderResults.FailedCanceled:
                    return "Cancelled";
                case FolderResults.BadCredentials:
                case FolderResults.MissingCredentials:
                case FolderResults.FailedInvalidCredential:
                    return "Invalid credentials";
                case FolderResults.FailedAccessIsDenied:
                    return "Access is denied";
                default:
                    return "Invalid path";
            }
        }
    }
}
