/*
 * Builds and wires the view model for a step where the user picks drives and folder paths to scan,
 * then hands the chosen list on. GetViewModel creates the buttons and text fields and attaches
 * commands that call back into this service; the three category buttons switch the view through
 * SelectFileSystem, and the drives category is selected at the end. Paths arrive in three ways:
 * typed into the text box, picked in a folder dialog, or read line by line from a text file. Each
 * way goes through vm.AddPath, whose FolderResults value decides what the user sees. GoNext copies
 * the selected paths into the state manager under "DossierPaths" before the controller moves on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Collector.UI.Common.Enum;
using Collector.UI.Models.Models.Dossier;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Dossier;
using SeltaRio.Controllers.Windows.Collectors.Dossier;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Collectors.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Handler;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.Dossier.Models;

namespace SeltaRio.Services.Windows.Collectors.Dossier
{
    [ExcludeFromCodeCoverage]
    public class FileSystemSelectService : IService<FileSystemSelectViewModel>
    {
        /// <summary>
        /// Advanced by GoNext, and only after the selected paths have been stored.
        /// </summary>
        private readonly SeltaRio.Controllers.Windows.Collectors.Dossier.FileSystemSelectController _controller;
        /// <summary>
        /// Shared store that receives the selected paths under the "DossierPaths" key before the
        /// controller advances.
        /// </summary>
        private readonly SeltaRio.Services.Collectors.State.IStateManager _stateManager;

        public FileSystemSelectService(SeltaRio.Controllers.Windows.Collectors.Dossier.FileSystemSelectController controller, SeltaRio.Services.Collectors.State.IStateManager stateManager)
        {
            this._controller = controller;
            this._stateManager = stateManager;
        }

        /// <summary>
        /// Builds a new view model on each call and caches nothing, so every call yields fresh
        /// buttons and an empty path list.
        /// </summary>
        public FileSystemSelectViewModel GetViewModel()
        {
            FileSystemSelectViewModel vm = new FileSystemSelectViewModel{
                TitleText = "Select Filesystems to scan",
                MapDriveText = "Select mapped drives from the dropdown.",
                DrivesListTitle = "Selected Drives and Paths",
                TotalDrivePathsDisplayText = "Total Drives and Paths: ",
                MaxPaths = 20,
            };
            // The counter text is formatted once from the current count; for example, a count of 3
            // with MaxPaths 20 gives "3 of 20". Nothing here recomputes it when paths are added.
            vm.TotalDrivesPathSelectedDisplayText = new NotifyObject<string>{
                    Value = $"{vm.TotalDrivePathsSelected.Value} of {vm.MaxPaths}",
                };
            vm.SelectDrivesButton = new ButtonObject();
            vm.SelectDrivesButton.Text = "Select Drives";
            vm.SelectDrivesButton.Name = "SelectDrivesCategory";
            // Each category button only switches the visible category through the view model; the
            // three differ just in the FileSystemScans value passed.
            vm.SelectDrivesButton.SetCommand(x => {
                 vm.SelectFileSystem(FileSystemScans.SelectDrives);
            });


            vm.SelectPathsButton = new ButtonObject();
            vm.SelectPathsButton.Text = "Select Paths";
            vm.SelectPathsButton.Name = "SelectPathsCategory";
            vm.SelectPathsButton.SetCommand(x => {
                vm.SelectFileSystem(FileSystemScans.SelectPaths);
            });

            vm.ImportFileButton = new ButtonObject();
            vm.ImportFileButton.Text = "Import from file";
            vm.ImportFileButton.Name = "ImportFileCategory";
            vm.ImportFileButton.SetCommand(x => {
                vm.SelectFileSystem(FileSystemScans.ImportFile);
            });

            // Each helper fills the controls for one category on the same view model, and they set
            // separate properties. The Add button that BrowseAddPath may disable is created by
            // AddPathsTypeUi.
            AddDrivesTypeUi(vm);
            AddPathsTypeUi(vm);
            AddImportTypeUi(vm);

            vm.NextButton = new ButtonObject();
            vm.NextButton.Text = Strings.GetString(Strings.StringIndex.ACTION_NEXT);
            vm.NextButton.Name = "PathSelectNext";
            // Next is enabled only while at least one path is selected. The predicate reads
            // vm.PathsSelected when it runs, so the collection assigned below must exist before
            // the command is evaluated.
            vm.NextButton.SetCommand(x => {
                    GoNext(vm); },
                x => {
                    return vm.PathsSelected.Count > 0;
                }
            );

            vm.CancelButton = new ButtonObject();
            vm.CancelButton.Text = Strings.GetString(Strings.StringIndex.ACTION_CANCEL);
            vm.CancelButton.Name = "PathSelectCancel";
            vm.CancelButton.SetCommand(x => {
                // Cancel hands off to the app-wide reset with CollectorRunOutputOptions.None and
                // both flags true; nothing selected on this step is stored.
                AppRunner.ResetCollectorProcess(SeltaRio.Utility.Enums.CollectorRunOutputOptions.None, true, true);
            });

            // Assigned after the commands so the Next predicate finds a fresh, empty list; while
            // it is empty, Next is disabled.
            vm.PathsSelected = new ObservableCollection<SelectedPath>();

            // Opens on the drives category by default, the same as pressing Select Drives.
            vm.SelectFileSystem(FileSystemScans.SelectDrives);

            return vm;
        }
        /// <summary>
        /// Lists drives once, when the view model is built, so drives attached later appear only in
        /// a new view model. The drop-down starts open, and its button toggles it.
        /// </summary>
        private void AddDrivesTypeUi(FileSystemSelectViewModel vm)
        {
            vm.DrivesDropDownButton = new ButtonObject();
            vm.DrivesDropDownButton.UpdatableText.Value = "Select drives to scan";
            vm.DrivesDropDownButton.Name = "DrivesDropDown";
            vm.DrivesDropDownButton.SetCommand( x =>{
                vm.ShowDrivesDropDown.Value = !vm.ShowDrivesDropDown.Value;
            });

            vm.SelectAllButton = new ButtonObject();
            vm.SelectAllButton.Text = "Select All";
            vm.SelectAllButton.Name = "SelectAllDrives";
            vm.DrivesDropDown = new ObservableCollection<DriveDropDownItem>();
            // Adds one entry per drive from DriveInfo.GetDrives, showing its root name, such as
            // "C:\".
            foreach (var drive in DriveInfo.GetDrives()) {
                var drivesDropDownItem = new DriveDropDownItem {
                    Text = drive.Name
                };
                vm.DrivesDropDown.Add(drivesDropDownItem);
            }
            vm.ShowDrivesDropDown.Value = true;
        }
        private void AddPathsTypeUi(FileSystemSelectViewModel vm)
        {
            vm.SelectPathsParagraph = $"User can type or cut and paste a custom path to be added to the scan session. Also, use the browse to select a directory path. All scan options will appear in the status window on the right.";
            vm.PathTextBox = new TextBoxObject();
            vm.PathTextBox.Hint = "Paste a folder path here";
            // The text box starts without an error; AddSelectedPath clears and sets this flag
            // around each attempt.
            vm.PathTextBox.HasError.Value = false;
            vm.PathTextBox.IsReadOnly.Value = false;

            vm.AddButton = new ButtonObject();
            vm.AddButton.Text = "Add";
            vm.AddButton.Name = "AddSelectPath";
            // Add is enabled only while the text box has content.
            vm.AddButton.SetCommand(x => {
                AddSelectedPath(vm); },
                x => {
                    return vm.PathTextBox.HasContent.Value;
                }
            );

            vm.BrowseButton = new ButtonObject();
            vm.BrowseButton.Text = "Browse Folder";
            vm.BrowseButton.Name = "BrowseForFolder";
            vm.BrowseButton.SetCommand(x => {
                 BrowseAddPath(vm);
            });
        }
        private void AddImportTypeUi(FileSystemSelectViewModel vm)
        {
            vm.ImportFromFileParagraph = $"Select a plain text file to import a custom path list. Each path entry to be scanned must be contained on a single line. All paths imported will appear in the status window on the right. For an example <a href='{"https://support.example/hc/en-us/articles/12929281643291"}'>click here.</a>";
            vm.PathLimitText = "Import up to 20 files with .txt format.";
            vm.ImportButton = new ButtonObject();
            vm.ImportButton.Text = "Import Text List";
            vm.ImportButton.Name = "ImportPaths";
            // The handler awaits the import so the wait cursor and summary dialog follow the file
            // read in order.
            vm.ImportButton.SetCommand(async x => {
                await ProceedToImportPaths(vm);
            });
        }
        /// <summary>
        /// Adds one folder chosen in a dialog. Unlike the text-box route, problems are shown as
        /// modal dialogs rather than on the text box.
        /// </summary>
        private void BrowseAddPath(FileSystemSelectViewModel vm)
        {
            // Don't add anything if at max limit
            if (vm.MaxPaths == vm.TotalDrivePathsSelected.Value)
            {
                // Reached when the count equals MaxPaths exactly, as at 20 of 20; the folder
                // dialog is then never opened.
                var exceededHeader = "You have exceeded the limit of file paths";
                var exceededDescription = "The Dossier tool has a limit of 20 custom file paths. Please remove lower priority paths or split file paths with another Dossier session.";
                MessageModalHandler.ShowWarning(new WarningDisplaySettings(exceededHeader, exceededDescription) {CustomModalWidth = 574});
                return;
            }

            string path = UtilityHelper.OpenFolderDialog();
            // When the dialog yields no usable path, nothing is added or reported.
            if(string.IsNullOrWhiteSpace(path)) {
                return;
            }
            var pathResult = vm.AddPath(path);

            // Only results carrying the PathError bit are reported; any other result returns
            // silently.
            if ((pathResult & FolderResults.PathError) != 0)
            {
                // Handle errors here.
                var description = "";
                var header = "";
                // The switch compares whole values, so a result combining several flags matches no
                // case and is shown as the generic path error.
                switch (pathResult) {
                    case FolderResults.Duplicate:
                        header = "Duplicate Path";
                        description = "Path already added, please enter a unique path.";
                        break;
                    case FolderResults.MaximumLimit:
                        // Reaching the limit also disables the Add button used by the text-box
                        // route.
                        vm.AddButton.IsDisabled.Value=true;
                        header = "Maximum Path Limit";
                        description = "Maximum path limit reached, please remove paths before trying to add.";
                        break;
                    case FolderResults.BadCredentials:
                        header = "Bad Credentials";
                        description = "Invalid credentials entered, please check username and password.";
                        break;
                    case FolderResults.MissingCredentials:
                        header = "Missing Credentials";
                        description = "Missing credentials, please provide username and password.";
                        break;
                    case FolderResults.InValid:
                    default:
                        header= "Path Error";
                        description = "Path not found, please enter a valid path.";
                        break;
                }
                MessageModalHandler.ShowError(new ErrorDisplaySettings(header, description));
            }
        }
        /// <summary>
        /// Adds the text-box content as a path and shows any problem on the text box itself. The
        /// old error is cleared first so that a later good result leaves no stale message.
        /// </summary>
        private void AddSelectedPath(FileSystemSelectViewModel vm)
        {
            vm.PathTextBox.HasError.Value = false;
            vm.PathTextBox.ErrorMessage.Value = "";
            var pathResult = vm.AddPath(vm.PathTextBox.Content);
            // An exact Success result returns at once and leaves the typed text in place.
            if (pathResult is FolderResults.Success)
            {
                return;
            }

            // Any other result with the Valid bit set counts as added, and the box is cleared for
            // the next entry.
            if ( (pathResult & FolderResults.Valid) != 0)
            {
                vm.PathTextBox.Content = "";
                return;
            }

            var errMessage = "";
            // Handle errors here.
            switch (pathResult) {
                case FolderResults.Duplicate:
                    errMessage = "Path already added, please enter a unique path.";
                    break;
                case FolderResults.MaximumLimit:
                    vm.AddButton.IsDisabled.Value=true;
                    errMessage = "Maximum path limit reached, please remove paths before trying to add.";
                    break;
                case FolderResults.BadCredentials:
                    errMessage = "Invalid credentials entered, please check username and password.";
                    break;
                case FolderResults.MissingCredentials:
                    errMessage = "Missing credentials, please provide username and password.";
                    break;
                case FolderResults.InValid:
                default:
                    errMessage = "Path not found, please enter a valid path.";
                    break;
            }
            // Set only after the message is chosen, so the error state and its text always appear
            // together.
            vm.PathTextBox.HasError.Value = true;
            vm.PathTextBox.ErrorMessage.Value = errMessage;
        }

        /// <summary>
        /// Imports paths from the first chosen .txt file and then shows a dialog summarising the
        /// result of each line. The wait cursor is shown during the read and restored on both the
        /// error path and the normal path.
        /// </summary>
        private async Task ProceedToImportPaths(FileSystemSelectViewModel vm) {
            var files = UtilityHelper.OpenFileDialog(false, new List<string>(){"txt"}, "*");
            // If no file is chosen or the first entry is blank, the import ends with nothing
            // changed.
            if(string.IsNullOrWhiteSpace(files.FirstOrDefault())) {
                return;
            }
            WaitCursor.DisplayWaitCursor();
            var cancellationToken = new CancellationTokenSource();
            ImportPathsSummary importSummary = null;
            try {
                // RunImportPaths does all its work before returning an already completed task, so
                // the summary is filled in by the time the await continues.
                await RunImportPaths(vm, files.FirstOrDefault(), cancellationToken, out importSummary);
            } catch (Exception ex) {
                // Resets the cursor before the error modal so it does not stay busy while the
                // modal is shown.
                WaitCursor.DisplayDefaultCursor();
                MessageModalHandler.ShowError(new ErrorDisplaySettings("Import Paths Error",ex));
                return;
            }

            WaitCursor.DisplayDefaultCursor();
            // Reached only when no exception was thrown, so importSummary has been assigned.
            ImportPathSummaryViewModel data = new ImportPathSummaryViewModel {
                SuccessfulCount = importSummary.SuccessfulCount,
                FailedCount = importSummary.FailedCount,
                ImportResults = importSummary.PathImportSummaries,
            };
            ImportPathSummaryController importPathSummaryController = new ImportPathSummaryController();
            importPathSummaryController.SetDataContext(data);
            importPathSummaryController.ShowDialogModal();
        }

        /// <summary>
        /// Reads the file synchronously, one path per line, passing each non-empty line to
        /// vm.AddPath and recording the outcome. On success the returned task is already completed
        /// with true, and the counts travel back through the out parameter.
        /// </summary>
        private Task<bool> RunImportPaths(FileSystemSelectViewModel vm, string path, CancellationTokenSource cancellationToken, out ImportPathsSummary summary)
        {
            try {
                summary = new ImportPathsSummary();
                summary.PathImportSummaries = new List<PathImportSummary>();
                var failedCount = 0;
                using (StreamReader sr = new StreamReader(path))
                {
                    // Peek returns -1 at the end of the stream, so the loop stops after the last
                    // line; cancellation is checked before each line.
                    while(sr.Peek() >= 0)
                    {
                        if (cancellationToken.IsCancellationRequested) {
                            break;
                        }
                        string importedPath = sr.ReadLine();
                        // Empty lines are skipped and not counted, while lines holding only spaces
                        // are still passed to AddPath.
                        if (!string.IsNullOrEmpty(importedPath))
                        {
                            PathImportSummary pathSummary = new PathImportSummary();
                            pathSummary.Path = importedPath;
                            var pathResult = vm.AddPath(importedPath);
                            // A result with the PathError bit, or one equal to Success, is
                            // recorded as failed; all other results count as successful.
                            if ( (pathResult & FolderResults.PathError)  != 0 || pathResult == FolderResults.Success)
                            {
                                failedCount++;
                                pathSummary.Successful = false;
                            }
                            else
                            {
                                pathSummary.Successful = true;
                            }
                            // The message comes from FolderResultsHelper for the same result,
                            // whether the line failed or succeeded.
                            pathSummary.Message = FolderResultsHelper.GetStatusMessage(pathResult);

                            summary.PathImportSummaries.Add(pathSummary);
                        }

                    }
                }
                summary.FailedCount = failedCount;
                // The successful count is derived; for example, 5 recorded lines with 2 failed
                // gives 3.
                summary.SuccessfulCount = summary.PathImportSummaries.Count - failedCount;
            }
            catch (Exception) {
                throw;
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Converts the selected paths to PathInfo objects and stores the list first, so the state
        /// already holds it when the controller moves on.
        /// </summary>
        private void GoNext(FileSystemSelectViewModel vm) {
            this._stateManager.Add("DossierPaths", vm.PathsSelected.Select(s => SetPathInfo(s)).ToList());
            this._controller.GoNext();
        }

        /// <summary>
        /// Maps one selection to a PathInfo; a selection without a CredentialResult gets a null
        /// domain, username and password.
        /// </summary>
        private PathInfo SetPathInfo(SelectedPath selectedPath) {
            return new PathInfo
            {
                Path = selectedPath.Name,
                Domain = selectedPath.CredentialResult?.Domain,
                Username = selectedPath.CredentialResult?.Username,
                Password = selectedPath.CredentialResult?.Password
            };
        }

    }
}
