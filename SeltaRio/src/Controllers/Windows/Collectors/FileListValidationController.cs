/*
 * Acts as a wizard step that checks the files chosen into AppRunner.Settings.FolderList. Any file
 * that TargetManager.IsNarFileValid rejects is removed from its folder and its name is listed on
 * the view model. The step becomes active only when at least one file was removed, so the user
 * sees a removal summary. The Hitachi branch and the default branch differ only in which extension
 * on the first file skips the check: .zip or .csv for Hitachi, .NAZ otherwise. CanBeActive
 * therefore changes shared settings as a side effect and does not only answer a question.
 */
using System.IO;
using System.Linq;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Utility.Enums;

using DotNetPLog;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class FileListValidationController : LinkedListBaseController<_FileListValidationControl, FileListValidationService>
    {
        public FileListValidationController() : base(new _FileListValidationControl())
        {
            _service = new FileListValidationService(this);
            // _panel is replaced here by a second control instance carrying the view model, so the
            // hyperlink text on the next line goes onto this new instance.
            _panel = new _FileListValidationControl { DataContext = _service.GetViewModel() };
            _panel.AddHyperlinkText(ref _panel.txbParagraphOne, ((FileListValidationViewModel)_panel.DataContext).ParagraphOne);
        }

        /// <summary>
        /// Returns true only when files were removed. The removal itself persists in
        /// AppRunner.Settings.FolderList whatever the result.
        /// </summary>
        public override bool CanBeActive()
        {
            FileListValidationViewModel viewModel = (FileListValidationViewModel)_panel.DataContext;
            TargetManager targetManager = TargetManager.Instance;
            // Cleared on each call, so the list and the summary describe only this pass.
            viewModel.InvalidFileList.Clear();

            #region Hitachi Validation
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
            {
                // Only the first folder is checked for null or empty. If it has no files, the step
                // returns false without checking anything.
                if (AppRunner.Settings.FolderList != null && AppRunner.Settings.FolderList.Count > 0
                    && AppRunner.Settings.FolderList[0].FilesInFolderDirectory != null && AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Count > 0)
                {
                    // The first file's extension alone decides. If it ends in .zip or .csv
                    // (case-insensitive, so "DATA.ZIP" matches), the step is skipped and no file
                    // is validated.
                    bool zipFileIsSelected = AppRunner.Settings.FolderList[0].FilesInFolderDirectory.FirstOrDefault().FilePath.EndsWith(".zip", System.StringComparison.InvariantCultureIgnoreCase);
                    bool csvFileIsSelected = AppRunner.Settings.FolderList[0].FilesInFolderDirectory.FirstOrDefault().FilePath.EndsWith(".csv", System.StringComparison.InvariantCultureIgnoreCase);

                    if (zipFileIsSelected || csvFileIsSelected)
                    {
                        return false;
                    }
                    else
                    {
                        // The total is taken before any removal so it serves as the denominator.
                        // For example, 5 files with 2 invalid gives the format arguments (2, 5).
                        int fileRemovalCount = AppRunner.Settings.FolderList.Sum(f => f.FilesInFolderDirectory.Count);

                        foreach (FolderAttribs folderAttrib in AppRunner.Settings.FolderList)
                        {
                            for (int i = 0; i < folderAttrib.FilesInFolderDirectory.Count; i++)
                            {
                                if (!targetManager.IsNarFileValid(folderAttrib.FilesInFolderDirectory[i].FilePath))
                                {
                                    viewModel.InvalidFileList.Add(Path.GetFileName(folderAttrib.FilesInFolderDirectory[i].FilePath));
                                    // After RemoveAt the next file shifts into index i. Without
                                    // the decrement that file would be skipped: in [a, b, c] with
                                    // b invalid at i=1, c moves to 1, i drops to 0 and the loop's
                                    // increment checks c at 1.
                                    folderAttrib.FilesInFolderDirectory.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                        // If every file was valid, nothing is shown and execution falls through to
                        // return false.
                        if (viewModel.InvalidFileList.Count > 0)
                        {
                            viewModel.ValidFileCountFormatted = string.Format(Strings.GetString(Strings.StringIndex.FILELIST_INFO_FILES_REMOVED), viewModel.InvalidFileList.Count, fileRemovalCount);
                            return true;
                        }
                    }
                }
            }
            #endregion
            #region Default Validation
            else
            {
                if (AppRunner.Settings.FolderList != null && AppRunner.Settings.FolderList.Count > 0
                    && AppRunner.Settings.FolderList[0].FilesInFolderDirectory != null && AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Count > 0)
                {
                    // In the default branch a first file ending in .NAZ skips validation in the
                    // same way .zip and .csv do for Hitachi.
                    if (AppRunner.Settings.FolderList[0].FilesInFolderDirectory.FirstOrDefault().FilePath.EndsWith(".NAZ", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                    else
                    {
                        int fileRemovalCount = AppRunner.Settings.FolderList.Sum(f => f.FilesInFolderDirectory.Count);

                        foreach (FolderAttribs folderAttrib in AppRunner.Settings.FolderList)
                        {
                            for (int i = 0; i < folderAttrib.FilesInFolderDirectory.Count; i++)
                            {
                                // This uses the same removal loop as the Hitachi branch, including
                                // the index decrement after RemoveAt.
                                if (!targetManager.IsNarFileValid(folderAttrib.FilesInFolderDirectory[i].FilePath))
                                {
                                    viewModel.InvalidFileList.Add(Path.GetFileName(folderAttrib.FilesInFolderDirectory[i].FilePath));
                                    folderAttrib.FilesInFolderDirectory.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                        if (viewModel.InvalidFileList.Count > 0)
                        {
                            viewModel.ValidFileCountFormatted = string.Format(Strings.GetString(Strings.StringIndex.FILELIST_INFO_FILES_REMOVED), viewModel.InvalidFileList.Count, fileRemovalCount);
                            return true;
                        }
                    }
                }
            }
            #endregion

            // Reached when there is no folder, the first folder is empty, an archive-type first
            // file skipped the check, or no file was removed.
            return false;
        }
    }
}
