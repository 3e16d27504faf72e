using DotNetPLog;
using GartaTro.AssetType.WelleVex.Config;
using GartaTro.AssetType.WelleVex.Parser;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using SeltaRio.Controllers.Windows.Collectors.DataProtection.WelleVex;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Modals.Workloads;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.DataProtection.WelleVex
{
    /// <summary>
    /// Provides services for managing folder selection and validation for WelleVex collectors.
    /// This service handles user interactions with folder selection, validates selected folders
    /// contain valid WelleVex ASUP files, and prepares data for collection.
    /// </summary>
    public class WelleVexFolderSelectionService
    {
        #region [Global Resources]

        /// Controls the workflow before and after this service runs
        private readonly WelleVexFolderSelectionController _controller;

        /// Manages state at the collector level while this service and controller runs
        private readonly IStateManager _stateManager;

        /// Initializes and validates UI elements & events for its respective service
        public FolderSelectionViewModel _viewModel { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WelleVexFolderSelectionService"/> class.
        /// </summary>
        /// <param name="welleVexFolderSelectionController">The controller that manages the workflow for WelleVex folder selection</param>
        /// <param name="stateManager">The state manager for maintaining state during the collection process</param>
        public WelleVexFolderSelectionService(
            WelleVexFolderSelectionController welleVexFolderSelectionController,
            IStateManager stateManager)
        {
            _controller = welleVexFolderSelectionController;
            _stateManager = stateManager;
        }

        #region [Main ViewModel]

        /// <summary>
        /// Creates and configures the view model for the folder selection UI.
        /// Sets up all text labels, button commands, and initializes the folder collection.
        /// </summary>
        /// <returns>Configured FolderSelectionViewModel</returns>
        internal FolderSelectionViewModel GetViewModel()
        {
            // The view model is rebuilt on every call, and the commands below read _viewModel when
            // they run, so they always act on the latest instance rather than one captured here.
            _viewModel = new FolderSelectionViewModel
            {
                HeaderText = Strings.GetString(StringIndex.WelleVex_GetFileLocationHeader),
                ParagraphOneText = Strings.GetString(StringIndex.WelleVex_GetFileLocationParagraphOneText),
                CurrentType = CollectionType.WelleVex,
                BackButtonText = Strings.GetString(StringIndex.Button_BackButton),
                SelectFolderButtonText = Strings.GetString(StringIndex.Button_SelectButtonText),
                ApplyFolderButtonText = Strings.GetString(StringIndex.Button_ApplyButtonText),
                CancelButtonText = Strings.GetString(StringIndex.Button_Cancel),
                NextButtonText = Strings.GetString(StringIndex.Button_NextButton),
                FolderAttribs = new ObservableCollection<FolderAttribs>(),
                
                SelectFolderButtonAction = GetSelectFolderCommand(),
                ApplyFolderButtonAction = GetApplyFolderCommand(),
                CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess()),
                NextButtonAction = GetNextCommand(),
                BackButtonAction = new RelayCommand(o =>
                {
                    _controller.GoBack();
                }),
            };

            return _viewModel;
        }

        #endregion

        #region [Command Actions]

        /// <summary>
        /// Creates a command for selecting a folder through the folder browser dialog.
        /// </summary>
        /// <returns>RelayCommand that opens folder selection dialog</returns>
        private RelayCommand GetSelectFolderCommand()
        {
            // Selecting is only enabled while the list is empty, so at most one folder is ever
            // held; Next later reads only the first entry.
            return new RelayCommand(x => _viewModel.FolderAttribs.Count == 0, async x =>
            {
                // An empty or null path means the dialog was dismissed, so nothing is applied.
                var folderPath = UtilityHelper.OpenFolderDialog("");
                if (!string.IsNullOrEmpty(folderPath))
                    await ApplySelectedFolder(folderPath);
            });
        }

        /// <summary>
        /// Creates a command for applying a manually typed folder path.
        /// </summary>
        /// <returns>RelayCommand that validates and applies the typed folder path</returns>
        private RelayCommand GetApplyFolderCommand()
        {
            // Applying a typed path needs text in the box and no folder already chosen, which
            // keeps the single-folder rule for both entry routes.
            return new RelayCommand(x => !string.IsNullOrEmpty(_viewModel.CurrentFolderPath) && _viewModel.FolderAttribs.Count == 0, async _ => await ApplySelectedFolder(_viewModel.CurrentFolderPath));
        }

        /// <summary>
        /// Creates a command for proceeding to the next step.
        /// </summary>
        /// <returns>RelayCommand that validates WelleVex files exist and proceeds to data collection</returns>
        private RelayCommand GetNextCommand()
        {
            // Next stays disabled until a folder with at least one file has been added; a folder
            // only enters the list after its files passed validation.
            return new RelayCommand(x => _viewModel.FolderAttribs.Any(w => w.TotalFileCount > 0), async o => await ConnectToTargetAndGatherData());
        }

        #endregion

        #region [Actions]

        /// <summary>
        /// Applies a selected folder by validating its existence and processing its contents.
        /// Shows error if folder doesn't exist.
        /// </summary>
        /// <param name="path">The folder path to apply</param>
        private async Task ApplySelectedFolder(string path)
        {
            // A missing directory stops here, before any scan, so GetFiles never runs on a path
            // that does not exist.
            if (!Directory.Exists(path))
            {
                AppRunner.DisplayErrorMessage(
                    Strings.GetString(StringIndex.Directory_InvalidSelectedPathHeader),
                    Strings.GetString(StringIndex.Directory_InvalidSelectedPathMessage)
                );
                return;
            }

            await ProcessSelectedFolder(path);
        }

        /// <summary>
        /// Processes a selected folder by scanning for WelleVex ASUP files, validating them,
        /// and adding the folder to the collection if valid files are found.
        /// Shows validation progress modal during processing.
        /// </summary>
        /// <param name="path">The folder path to process</param>
        /// <returns>Task representing the async processing operation</returns>
        private async Task ProcessSelectedFolder(string path)
        {
            // The folder is built up front but is only added to the list once validation
            // completes.
            var folder = new FolderAttribs { FolderPath = path };

            string[] fileTypes = { ".txt" };
            // With the "*" prefix the search pattern becomes "*.*", so every top-level file is
            // scanned and then filtered by extension.
            const string filePrefix = "*";

            var files = GetFilesInDirectory(path, fileTypes, filePrefix);

            // An empty folder shows its own notice and opens no progress dialog.
            if (files.Count == 0)
            {
                AppRunner.NoFilesDetected(path);
                return;
            }

            // Create cancellation token for validation
            var cancellationTokenSource = new CancellationTokenSource();

            // Create and show validation progress modal
            var progressModalController = new WelleVexValidationProgressModalController();
            // The modal receives the same token source as the parser, so pressing Cancel in the
            // dialog stops validation.
            progressModalController.OpenModal(cancellationTokenSource);

            // Validation runs on a worker thread so the UI thread can keep showing and updating
            // the modal.
            await Task.Run(() =>
            {
                var parser = new WelleVexParser();
                parser.ValidateAsups(
                    files.Select(f => f.FilePath),
                    new Progress<IProgressDetails>(),
                    null,
                    cancellationTokenSource.Token
                );
            }).ContinueWith(task =>
            {
                // Close progress modal
                progressModalController.CloseModal();
                
                // The files are attached only on a clean run; a faulted or cancelled run adds
                // nothing and leaves Next disabled.
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    folder.FilesInFolderDirectory = files;
                    UpdateSelectedFolder(folder);
                }
                else if (task.Status == TaskStatus.Faulted)
                {
                    // A cancellation surfacing as a fault is treated as the user's choice and
                    // shows no error; other faults show their message.
                    if (task.Exception.InnerException is not OperationCanceledException) // Ignore cancellation
                    {
                        AppRunner.DisplayErrorMessage(
                            Strings.GetString(StringIndex.Title_Error),
                            task.Exception.InnerException.Message);
                    }
                }

                // The typed path is cleared and the list redrawn whatever the outcome, so a failed
                // folder must be entered again.
                _viewModel.CurrentFolderPath = string.Empty;
                ((_FolderSelection)_controller.Panel).lsbFolder.Items.Refresh();
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Scans a directory for files with specific extensions and prefix, returning file information.
        /// </summary>
        /// <param name="path">The directory path to scan</param>
        /// <param name="fileTypes">Array of file extensions to filter for</param>
        /// <param name="filePrefix">The file name prefix to filter for (supports wildcards)</param>
        /// <returns>List of Files objects representing found files</returns>
        private List<Files> GetFilesInDirectory(string path, string[] fileTypes, string filePrefix)
        {
            // Retrieve all files using the prefix
            var allFiles = Directory.GetFiles(path, filePrefix + ".*", SearchOption.TopDirectoryOnly);

            // Filter the files based on the file types
            var validFile = allFiles.Where(s =>
                fileTypes.Contains(Path.GetExtension(s)) || fileTypes.Contains($"{Path.GetExtension(Path.GetFileNameWithoutExtension(s))}{Path.GetExtension(s)}") || fileTypes.Contains(""));

            // Build a list of files from the filtered files
            var validFiles = validFile.Select(s => new Files { FilePath = s }).ToList();

            // A file counts if its last extension, or its last two extensions joined (for example
            // "a.log.txt" gives ".log.txt"), is in the list; an empty entry in fileTypes would
            // accept every file.
            return validFiles;

        }

        /// <summary>
        /// Updates the selected folder in the UI by setting up remove command and counting files.
        /// </summary>
        /// <param name="folder">The folder to update with file count and remove functionality</param>
        private void UpdateSelectedFolder(FolderAttribs folder)
        {
            folder.RemoveButtonText = Strings.GetString(StringIndex.Button_RemoveText);
            // Removing the folder empties the list, which re-enables Select and Apply and disables
            // Next.
            folder.RemoveButtonAction = new RelayCommand(param =>
            {
                _viewModel.FolderAttribs.Remove((FolderAttribs)param);
                ((_FolderSelection)_controller.Panel).lsbFolder.Items.Refresh();
            });
            _viewModel.FolderAttribs.Add(folder);
            // The count text is set after the files were attached in ProcessSelectedFolder, so
            // TotalFileCount already reflects them.
            folder.FileCountString = string.Format(Strings.GetString(StringIndex.SelectedFolder_Count), folder.TotalFileCount);
        }

        /// <summary>
        /// Prepares and establishes connection to the WelleVex asset with collection configuration.
        /// Creates the config object, establishes asset connection, stores data in state manager,
        /// and advances to next step.
        /// </summary>
        /// <returns>Task representing the async connection operation</returns>
        private async Task ConnectToTargetAndGatherData()
        {
            // Only the first folder is used; the select and apply rules keep the list to one
            // entry.
            WelleVexConfig config = new()
            {
                DataSource = WelleVexDataSource.ASUP,
                FolderPath = _viewModel.FolderAttribs.First().FolderPath
            };

            var progress = new Progress<double>();
            var cancelTokenSource = new CancellationTokenSource();

            // No progress dialog or error handling surrounds this call, so a failed connection
            // throws out of the Next command's handler.
            var adaptor = await AppRunner.CollectorSession.MakeAssetConnection(
                CollectionType.WelleVex.ToString(),
                JObject.FromObject(config),
                progress,
                cancelTokenSource.Token
            );

            // Later steps read the connection under these state keys; the same keys are written by
            // the Cohesity and Rubrik steps.
            _stateManager.Add("AssetAdaptor", adaptor);
            _stateManager.Add("CollectionType", "config");

            _controller.GoNext();
        }

        #endregion
    }
}
