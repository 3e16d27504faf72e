using SeltaRio;
using SeltaRio.Controllers.Modals.DateRangeSelection;
using SeltaRio.Models.DataModels.Unity;
using SeltaRio.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using SeltaRio.Utility.Helper;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Helper;
using SeltaRio.Models.DataModels;

namespace SeltaRio.Utility.Helper
{
    public sealed class UtilityHelper : HelperBase
    {
        /// <summary>
        /// Prompts the user with a File Open Dialog to select
        /// one or more JSON files. Returns the fully qualified
        /// path to the selected JSON file(s) as a string array
        /// </summary>
        /// <returns>The string array of file paths</returns>
        public static string[] OpenFileDialog()
        {
            return OpenFileDialog(true, null);
        }

        /// <summary>
        /// Prompts the user with a File Open Dialog to select
        /// the specified file type(s). Returns the fully qualified
        /// path to the selected JSON file(s) as a string array
        /// </summary>
        /// <param name="allowMultiFile">If multiple files can be selected</param>
        /// <param name="allowedFileTypes">The file types that are allowed for selection</param>
        /// <param name="prefix">The desired file prefix, defaults to all files</param>
        /// <returns>The string array of file paths</returns>
        public static string[] OpenFileDialog(bool allowMultiFile, List<string> allowedFileTypes, string prefix = "*")
        {
            // Multiselect is set before the dialog is shown, so a single-select call returns an
            // array of at most one path.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = allowMultiFile;
            try
            {
                // The most recently added folder in the session list becomes the starting
                // directory. Any failure here is only logged, and the dialog still opens with its
                // default location.
                if (AppRunner.Settings.FolderList != null && AppRunner.Settings.FolderList.Count > 0)
                {
                    var initial = AppRunner.Settings.FolderList[AppRunner.Settings.FolderList.Count - 1].FolderPath;
                    fileDialog.InitialDirectory = initial;
                }
            }
            catch (Exception e)
            {
                AppRunner.Trace.Error(e.Message, e);
            }

            // A null or empty type list leaves the filter unset, so every file is offered.
            if (allowedFileTypes != null && allowedFileTypes.Count > 0)
            {
                var individualList = "";
                var allList = "";

                foreach (var allowedFileType in allowedFileTypes)
                {
                    // The combined "All Allowed" entry is built only when more than one type is
                    // given. With one type, the individual entry alone is enough.
                    if (allowedFileTypes.Count > 1)
                    {
                        allList += $"{prefix}.{allowedFileType};";
                    }

                    // Each entry is "label|pattern|". For example, "json" with prefix "*" gives
                    // "json files (*.json)|*.json|".
                    individualList += $"{allowedFileType} files ({prefix}.{allowedFileType})|{prefix}.{allowedFileType}|";
                }

                if (!string.IsNullOrEmpty(allList))
                {
                    // This drops the trailing ';'. With json and csv, the result is "All Allowed
                    // (*.json;*.csv)|*.json;*.csv|", and its closing pipe joins it to the
                    // individual entries that follow.
                    allList = allList.Substring(0, allList.Length - 1);
                    allList = $"All Allowed ({allList})|{allList}|";
                }


                if (!string.IsNullOrEmpty(individualList))
                {
                    // We're going to remove the last pipe from the seperator here (else it breaks our filter)
                    individualList = individualList.Substring(0, individualList.Length - 1);
                }

                // The combined entry comes first, so it is the filter the dialog selects by
                // default.
                var filter = allList + individualList;

                if (!string.IsNullOrEmpty(filter))
                {
                    fileDialog.Filter = filter;
                }
            }

            // The dialog result is ignored. On cancel, FileNames is an empty array, so callers
            // must check the length rather than the result.
            fileDialog.ShowDialog();

            return fileDialog.FileNames;
        }

        /// <summary>
        /// Prompts the user with a File Open Dialog to select
        /// the specified file type(s). Returns the fully qualified
        /// path to the selected JSON file(s) as a string array
        /// </summary>
        /// <param name="allowMultiFile">If multiple files can be selected</param>
        /// <param name="allowedFileTypes">The file types that are allowed for selection</param>
        /// <param name="defaultPath">The default path to prompt the user with</param>
        /// <param name="prefix">The desired file prefix, defaults to all files</param>
        /// <returns>The string array of file paths</returns>
        public static string[] OpenFileDialog(bool allowMultiFile, List<string> allowedFileTypes, string defaultPath, string prefix)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = allowMultiFile;

            // An explicit null prefix is treated like the default "*" of the other overload.
            if (prefix == null)
            {
                prefix = "*";
            }

            try
            {
                // Priority order for the starting folder: an existing defaultPath, then the last
                // folder in the session list, then the executable's directory. A defaultPath that
                // does not exist falls through to the next choice.
                if (defaultPath != null && Directory.Exists(defaultPath))
                {
                    fileDialog.InitialDirectory = defaultPath;
                }
                else if (AppRunner.Settings.FolderList != null && AppRunner.Settings.FolderList.Count > 0)
                {
                    var initial = AppRunner.Settings.FolderList[AppRunner.Settings.FolderList.Count - 1].FolderPath;
                    fileDialog.InitialDirectory = initial;
                }
                else
                {
                    // Application.ExecutablePath comes from Windows Forms, so this falls back to
                    // the folder holding the running program.
                    fileDialog.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                }
            }
            catch (Exception e)
            {
                AppRunner.Trace.Error(e.Message, e);
            }

            if (allowedFileTypes != null && allowedFileTypes.Count > 0)
            {
                var individualList = "";
                var allList = "";

                foreach (var allowedFileType in allowedFileTypes)
                {
                    if (allowedFileTypes.Count > 1)
                    {
                        allList += $"{prefix}.{allowedFileType};";
                    }

                    individualList += $"{allowedFileType} files ({prefix}.{allowedFileType})|{prefix}.{allowedFileType}|";
                }

                if (!string.IsNullOrEmpty(allList))
                {
                    allList = allList.Substring(0, allList.Length - 1);
                    allList = $"All Allowed ({allList})|{allList}|";
                }


                if (!string.IsNullOrEmpty(individualList))
                {
                    // We're going to remove the last pipe from the seperator here (else it breaks our filter)
                    individualList = individualList.Substring(0, individualList.Length - 1);
                }

                var filter = allList + individualList;

                if (!string.IsNullOrEmpty(filter))
                {
                    fileDialog.Filter = filter;
                }
            }

            fileDialog.ShowDialog();

            return fileDialog.FileNames;
        }

        /// <summary>
        /// Opens a folder browser selection dialog
        /// </summary>
        /// <param name="path">The initial path that should be used</param>
        /// <returns>The selected folder path</returns>
        public static string OpenFolderDialog(string path = "")
        {
            // Opens the folder browser, starting at the given path or, when that is null or empty,
            // at the previously stored folder.
            var fbd = new FolderBrowserDialog();

            if (string.IsNullOrEmpty(path))
            {
                path = Settings.Default.PreviousFolder;
            }
            fbd.SelectedPath = path;

            DialogResult result = fbd.ShowDialog();

            string folderPath = "";
            // Only an OK result returns a path. Cancel or close returns an empty string, never
            // null.
            if (result == DialogResult.OK)
            {
                folderPath = fbd.SelectedPath;
            }

            return folderPath;
        }

        public static string OpenFolderDialog(string title, string body)
        {
            // title and body are not applied to the dialog. SelectedPath is returned whatever the
            // dialog result, so on cancel it holds the dialog's initial value.
            var dialog = new FolderBrowserDialog();
            dialog.ShowDialog();

            return dialog.SelectedPath;
        }

        /// <summary>
        /// Cleans Manifest Variables
        /// </summary>
        public static void CleanManifest()
        {
            TargetManager.CleanManifest();
        }

        /// <summary>
        /// It will return True if Canceled
        /// it will return False if Ok
        /// </summary>
        /// <param name="begin">when the beginning utc time starts</param>
        /// <param name="duration">The cumilative duration</param>
        /// <returns></returns>
        public static bool SetDateTimeRange(DateTime begin, TimeSpan duration)
        {
            // ShowDialogModal blocks until the user closes the range dialog, so IsCancelled
            // reflects the final choice.
            var dateRangeCtrl = new DateRangeController(begin, duration);
            dateRangeCtrl.ShowDialogModal();

            return dateRangeCtrl.IsCancelled();
        }

        /// <summary>
        /// Shows the same modal range picker but returns the full response model, not just the
        /// cancel flag.
        /// </summary>
        public static DateRangeResponseModel GetDateRangeSelectionResponse(DateTime begin, TimeSpan duration)
        {
            // Each call builds a new controller, so no selection carries over from an earlier
            // dialog.
            var dateRangeCtrl = new DateRangeController(begin, duration);
            dateRangeCtrl.ShowDialogModal();

            return dateRangeCtrl.GetDateRangeResponseModel();
        }
    }
}
