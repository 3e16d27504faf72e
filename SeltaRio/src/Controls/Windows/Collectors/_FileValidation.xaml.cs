/*
 * Each time the page becomes visible, this re-checks which required and optional files are present
 * across the folders in AppRunner.Settings.FolderList and updates the view model's IsFound flags.
 * It first clears earlier results. It then prunes, in place, every folder file whose name matches
 * no entry in either list. Finally it marks each list entry found when a file with that exact name
 * exists in any folder.
 */
using System.Linq;
using SeltaRio.Models.ViewModels.Collectors;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _FileValidation.xaml
    /// </summary>
    public partial class _FileValidation : Base.WizardPanelControl
    {
        public _FileValidation()
        {
            InitializeComponent();
            // Validation runs only on visibility changes, so the checks repeat whenever the page
            // is shown again and pick up any changes to the folder list.
            IsVisibleChanged += VisibilityUpdate;
        }

        private void VisibilityUpdate(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any change that leaves the page not visible (Hidden or Collapsed) returns here.
            if (!(bool)e.NewValue)
            {
                return;
            }

            var viewModel = (FileValidationViewModel)DataContext;
            var folderList = AppRunner.Settings.FolderList;
            viewModel.IsErrored = false;

            // Flags are cleared before matching so that a result from an earlier showing cannot
            // survive if the file has since been removed.
            foreach (var file in viewModel.RequiredFilesList.Where(w => w.IsFound))
                file.IsFound = false;
            foreach (var file in viewModel.OptionalFilesList.Where(w => w.IsFound))
                file.IsFound = false;

            // Strip out leftover invalid files
            foreach (var folder in folderList)
            {
                // RemoveAt shifts later items down one place, so i is stepped back to re-examine
                // the same index. For [a.log, b.csv] where only a.log is unlisted, a.log is
                // removed at 0, i goes to -1 and then 0, and b.csv is checked next.
                for (var i = 0; i < folder.FilesInFolderDirectory.Count; i++)
                {
                    var file = folder.FilesInFolderDirectory[i];
                    // Matching uses only the file name, not the folder, and string == is ordinal,
                    // so case must match exactly.
                    var filename = Path.GetFileName(file.FilePath);
                    if (!viewModel.OptionalFilesList.Any(wi => wi.FileName == filename) &&
                        !viewModel.RequiredFilesList.Any(wi => wi.FileName == filename))
                    {
                        folder.FilesInFolderDirectory.RemoveAt(i);
                        i--;
                    }
                }
            }

            foreach (var file in viewModel.OptionalFilesList.Where(w => !w.IsFound))
            {
                if (!file.IsFound)
                {
                    var foundFile = false;
                    if (folderList.Count == 1)
                    {
                        foundFile = folderList[0].FilesInFolderDirectory.Any(ai => Path.GetFileName(ai.FilePath) == file.FileName);
                    }
                    else
                    {
                        foundFile = folderList.Any(a => a.FilesInFolderDirectory.Any(ai => Path.GetFileName(ai.FilePath) == file.FileName));
                    }
                    file.IsFound = foundFile;
                }
            }

            foreach (var file in viewModel.RequiredFilesList.Where(w => !w.IsFound))
            {
                if (!file.IsFound)
                {
                    var foundFile = false;
                    if (folderList.Count == 1)
                    {
                        foundFile = folderList[0].FilesInFolderDirectory.Any(ai => Path.GetFileName(ai.FilePath) == file.FileName);
                    }
                    else
                    {
                        foundFile = folderList.Any(a => a.FilesInFolderDirectory.Any(ai => Path.GetFileName(ai.FilePath) == file.FileName));
                    }
                    file.IsFound = foundFile;
                }
            }

            if (!viewModel.RequiredFilesList.Any(a => !a.IsFound))
            {
                viewModel.IsErrored = true;
                viewModel.ParagraphOne = "You may also upload optional files for more insight.";
            }
        }

    }
}
