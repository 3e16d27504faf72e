/*
 * Wraps the Windows Forms file and folder pickers and the date-range modal behind static calls
 * that return plain paths or results. The file pickers first choose a starting folder. That is a
 * given path if one exists, otherwise the last entry of AppRunner.Settings.FolderList, and in one
 * overload otherwise the executable's folder. They then turn a list of extensions into a Filter
 * string before showing the dialog. The folder picker falls back to the saved PreviousFolder
 * setting. Every dialog is shown modally, and its result is read only after it closes.
 */
using SeltaRio.Controllers.Modals.DateRangeSelection;
using SeltaRio.Helper;
using SeltaRio.Models.DataModels.Unity;
using System;
using System.Collections.Generic;
using System.IO;

namespace SeltaRio.Utility.Helper
{
    /// <summary>
    /// UtilityHelper class is to build common class for the Application.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This provides common features for the application.
    /// </para>
    /// </remarks>
    public sealed class UtilityHelper : HelperBase
    {
        /// <summary>
        /// Shorthand for a multi-select picker with no filter, so every file is offered and the
        /// start folder comes from FolderList when it has entries.
        /// </summary>
        public static string[] OpenFileDialog()
        {
            return OpenFileDialog(true, null);
        }

        /// <summary>
        /// Builds a picker whose start folder is the last saved folder and whose filter has one
        /// entry per extension, preceded by an All Allowed entry when there are two or more. It
        /// returns FileNames even when the user cancels, which is then an empty array, so callers
        /// test the length rather than a dialog result.
        /// </summary>
        public static string[] OpenFileDialog(bool allowMultiFile, List<string> allowedFileTypes, string prefix = "*")
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = allowMultiFile;
            try
            {
                if (AppRunner.Settings.FolderList != null
                    && AppRunner.Settings.FolderList.Count > 0)
                {
                    // The newest folder is taken to be the last list item; any error while reading
                    // the settings is only logged, and the dialog still opens from its default
                    // folder.
                    string defaultFolder = AppRunner.Settings.FolderList[AppRunner.Settings.FolderList.Count - 1].FolderPath;
                    openFileDialog.InitialDirectory = defaultFolder;
                }
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error(ex.Message, ex);
            }

            if (allowedFileTypes != null
                && allowedFileTypes.Count > 0)
            {
                string filterTypes = "";
                string allowedTypes = "";

                // Example with prefix "*" and types csv and txt: allowedTypes becomes
                // "*.csv;*.txt;" and filterTypes becomes "csv files (*.csv)|*.csv|txt files
                // (*.txt)|*.txt|".
                foreach (string type in allowedFileTypes)
                {
                    // A single type gets no combined entry, because it would only repeat that
                    // type's own entry.
                    if (allowedFileTypes.Count > 1)
                    {
                        allowedTypes += $"{prefix}.{type};";
                    }
                    filterTypes += $"{type} files ({prefix}.{type})|{prefix}.{type}|";
                }

                if (!string.IsNullOrEmpty(allowedTypes))
                {
                    // Drops the trailing semicolon and then adds a trailing pipe, so the combined
                    // pair joins the per-type pairs as "All Allowed (*.csv;*.txt)|*.csv;*.txt|csv
                    // files (*.csv)|...".
                    allowedTypes = allowedTypes.Substring(0, allowedTypes.Length - 1);
                    allowedTypes = $"All Allowed ({allowedTypes})|{allowedTypes}|";
                }

                if (!string.IsNullOrEmpty(filterTypes))
                {
                    // The last pipe must go, because Filter expects complete description|pattern
                    // pairs and throws ArgumentException on a dangling separator.
                    filterTypes = filterTypes.Substring(0, filterTypes.Length - 1);
                }

                var dialogFilter = allowedTypes + filterTypes;
                if (!string.IsNullOrEmpty(dialogFilter))
                {
                    openFileDialog.Filter = dialogFilter;
                }
            }

            openFileDialog.ShowDialog();
            return openFileDialog.FileNames;
        }

        /// <summary>
        /// Builds the filter the same way as the overload above, but the caller may supply a start
        /// folder, and a null prefix becomes "*".
        /// </summary>
        public static string[] OpenFileDialog(bool allowMultiFile, List<string> allowedFileTypes, string defaultPath, string prefix)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = allowMultiFile;
            if (prefix == null)
            {
                prefix = "*";
            }
            try
            {
                // Start folder precedence is defaultPath if it exists on disk, else the last saved
                // folder, else the folder holding the running executable; a missing or null
                // defaultPath falls through silently rather than failing.
                if (defaultPath != null
                    && Directory.Exists(defaultPath))
                {
                    openFileDialog.InitialDirectory = defaultPath;
                }
                else if (AppRunner.Settings.FolderList != null
                    && AppRunner.Settings.FolderList.Count > 0)
                {
                    string defaultFolder = AppRunner.Settings.FolderList[AppRunner.Settings.FolderList.Count - 1].FolderPath;
                    openFileDialog.InitialDirectory = defaultFolder;
                }
                else
                {
                    openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                }
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error(ex.Message, ex);
            }

            if (allowedFileTypes != null
                && allowedFileTypes.Count > 0)
            {
                string filterTypes = "";
                string allowedTypes = "";

                foreach (string type in allowedFileTypes)
                {
                    if (allowedFileTypes.Count > 1)
                    {
                        allowedTypes += $"{prefix}.{type};";
                    }
                    filterTypes += $"{type} files ({prefix}.{type})|{prefix}.{type}|";
                }

                if (!string.IsNullOrEmpty(allowedTypes))
                {
                    allowedTypes = allowedTypes.Substring(0, allowedTypes.Length - 1);
                    allowedTypes = $"All Allowed ({allowedTypes})|{allowedTypes}|";
                }

                if (!string.IsNullOrEmpty(filterTypes))
                {
                    filterTypes = filterTypes.Substring(0, filterTypes.Length - 1);
                }

                var dialogFilter = allowedTypes + filterTypes;
                if (!string.IsNullOrEmpty(dialogFilter))
                {
                    openFileDialog.Filter = dialogFilter;
                }
            }

            openFileDialog.ShowDialog();
            return openFileDialog.FileNames;
        }

        /// <summary>
        /// Opens the folder dialog. Returns empty string if folder not selected.
        /// </summary>
        public static string OpenFolderDialog(string path = "")
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            // A null or empty path falls back to the saved PreviousFolder setting.
            if (string.IsNullOrEmpty(path))
            {
                path = Properties.Settings.Default.PreviousFolder;
            }

            folderBrowserDialog.SelectedPath = path;
            System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();

            string folderPath = "";

            // Only an OK result yields the chosen path; any other way of closing returns an empty
            // string, so callers can test with IsNullOrEmpty.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                folderPath = folderBrowserDialog.SelectedPath;
            }
            return folderPath;
        }

        public static string OpenFolderDialog(string title, string body)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // No start folder is set, and SelectedPath is returned whichever button closed the
            // dialog.
            folderBrowserDialog.ShowDialog();

            return folderBrowserDialog.SelectedPath;
        }

        public static void CleanManifest()
        {
            // Manifest cleanup is left entirely to TargetManager; nothing else happens here.
            TargetManager.CleanManifest();
        }

        /// <summary>
        /// Displays the DateRange Selection
        /// </summary>
        public static bool SetDateTimeRange(DateTime begin, TimeSpan duration)
        {
            var modal = new DateRangeController(begin, duration);
            modal.ShowDialogModal();
            // The returned flag is what IsCancelled reports after the modal closes, so true
            // signals cancellation rather than success; the chosen range itself is not returned.
            return modal.IsCancelled();
        }

        /// <summary>
        /// Displays the DateRange Selection and returns a subset of the values found
        /// </summary>
        public static DateRangeResponseModel GetDateRangeSelectionResponse(DateTime begin, TimeSpan duration)
        {
            var modal = new DateRangeController(begin, duration);
            modal.ShowDialogModal();
            // Uses the same modal as SetDateTimeRange, but hands back the response model instead
            // of the cancelled flag, read only after ShowDialogModal returns.
            return modal.GetDateRangeResponseModel();
        }
    }
}
