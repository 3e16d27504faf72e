/*
 * Drives the Hitachi folder-selection step: it builds a view model whose commands let the user
 * pick or apply a folder, scans that folder through the collector session's asset adaptor, and
 * lists the valid files as a folder entry. A selection flows FolderSelection → ApplySelectedFolder
 * → ProcessSelectedFolder → UpdateSelectedFolder, and the Next command copies the entries into
 * AppRunner.Settings.FolderList before advancing the controller. GetViewModel must run first,
 * because the later steps read the stored _viewModel. Scan results reach later steps through the
 * state manager keys "CollectionType" and "AssetAdaptor".
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Storage.Hitachi.New;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Properties;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.Hitachi.Config;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Services.Windows.Collectors.Storage.Hitachi.New
{
    public class HitachiFolderSelectionService : BaseModalService
    {
        private readonly HitachiFolderSelectionController _folderSelectionController;
        /// <summary>
        /// Set by GetViewModel and null until then; the folder, remove and next handlers all read
        /// it.
        /// </summary>
        private FolderSelectionViewModel _viewModel;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;
        /// <summary>
        /// Replaced on every scanned folder, but stored in the state manager only when the scan
        /// finds valid files.
        /// </summary>
        private IAssetAdaptor _assetAdaptor;

        public HitachiFolderSelectionService(HitachiFolderSelectionController controller, IStateManager stateManager)
        {
            this._folderSelectionController = controller;
            this._stateManager = stateManager;
            // Used only to report exceptions raised while connecting to or querying the folder.
            this._progressModalController = new ProgressModalController();
        }

        public FolderSelectionViewModel GetViewModel()
        {
            FolderSelectionViewModel viewModel = new FolderSelectionViewModel
            {
                ConfPerfHeaderText = new Utility.CustomObjects.NotifyObject<string>()
                {
                    Value = Strings.GetString(Strings.StringIndex._IsHitachiConfigPerfHeaderText)
                },

                ParagraphOneZipCsvText = new Utility.CustomObjects.NotifyObject<string>()
                {
                    Value = Strings.GetString(Strings.StringIndex._IsHitachiParagraphOneZipCsvText)
                }
            };

            viewModel.SelectFolderButtonText = Strings.GetString(Strings.StringIndex._IsHitchCsvFileSelectFolderBtnText);
            viewModel.ApplyFolderButtonText = Strings.GetString(Strings.StringIndex._IsHitchCsvFileApplyFolderBtnText);
            viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex._IsHitchCsvFileStepCancelBtnText);
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex._IsHitchCsvFileStepNextBtnText);
            viewModel.FolderAttribs = new System.Collections.ObjectModel.ObservableCollection<FolderAttribs>();
            viewModel.CurrentFolderPath = "";
            viewModel.SelectFolderButtonAction = new RelayCommand(async x => await FolderSelection());
            // Enabled only while CurrentFolderPath is non-empty; the path is read when the command
            // runs, not when it is built.
            viewModel.ApplyFolderButtonAction = new RelayCommand(x => !String.IsNullOrEmpty(viewModel.CurrentFolderPath),
                async x => await ApplySelectedFolder(viewModel.CurrentFolderPath));
            viewModel.BackButtonAction = new RelayCommand(x => !String.IsNullOrEmpty(viewModel.BackButtonText),
                 x => _folderSelectionController.GoBack());

            // A supplied BackAction replaces the controller's GoBack, keeping the same enable
            // rule.
            if (viewModel.BackAction != null)
            {
                viewModel.BackButtonAction = new RelayCommand(x => !String.IsNullOrEmpty(viewModel.BackButtonText), viewModel.BackAction);
            }
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess());
            // Next is enabled only when at least one entry has TotalFileCount above zero.
            viewModel.NextButtonAction = new RelayCommand(x => viewModel.FolderAttribs.Where(w => w.TotalFileCount > 0).ToList().Count > 0, x => GoNextStep(viewModel));

            _viewModel = viewModel;
            return viewModel;
        }
        private async Task FolderSelection()
        {
            var folderPath = UtilityHelper.OpenFolderDialog("");
            // Nothing happens when the dialog returns a null or empty path.
            if (!String.IsNullOrEmpty(folderPath))
            {
                await ApplySelectedFolder(folderPath);
            }
        }
        /// <summary>
        /// The parameter is the FolderAttribs the remove button passes. Its paths leave the shared
        /// "FilePath" list before the entry leaves the collection, and the list box is then
        /// refreshed explicitly.
        /// </summary>
        private void RemoveSelectedFolder(object name)
        {
            RemoveSelectedPathFromDataContext((FolderAttribs)name);
            _viewModel.FolderAttribs.Remove((FolderAttribs)name);
            ((Controls.Windows.Collectors._FolderSelection)_folderSelectionController.Panel).lsbFolder.Items.Refresh();
        }


        /// <summary>
        /// Copies each entry so the settings hold their own list. With FileTypeOne null every file
        /// is kept; otherwise a file is kept when it ends, ignoring case, with FileTypeOne if
        /// IsFileTypeOneChecked is true, else with FileTypeTwo. Example: with FileTypeOne ".csv"
        /// checked, "a.CSV" stays and "b.zip" is dropped.
        /// </summary>
        private void GoNextStep(FolderSelectionViewModel viewModel)
        {
            FolderSelectionViewModel folderSelectionViewModel = new FolderSelectionViewModel();

            folderSelectionViewModel.FolderAttribs = new System.Collections.ObjectModel.ObservableCollection<FolderAttribs>(
                   viewModel.FolderAttribs.Select(s => new FolderAttribs()
                   {
                       FilesInFolderDirectory = new List<Files>(s.FilesInFolderDirectory
                                                .Where(w => _viewModel.FileTypeOne == null || (w.FilePath.EndsWith(s.IsFileTypeOneChecked == true ? _viewModel.FileTypeOne : _viewModel.FileTypeTwo, StringComparison.InvariantCultureIgnoreCase)))
                                                .Select(fi => fi)),
                       FileCountString = s.FileCountString,
                       FolderPath = s.FolderPath,
                       RemoveButtonAction = s.RemoveButtonAction,
                       RemoveButtonText = s.RemoveButtonText
                   })
               );
            AppRunner.Settings.FolderList = folderSelectionViewModel.FolderAttribs;
            this._folderSelectionController.GoNext();
        }

        private async Task ApplySelectedFolder(string path)
        {
            // A missing folder shows an error and returns before the wait cursor is shown.
            if (!Directory.Exists(path))
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex._DialogNoFolderSelectedPleaseTryAgain),
                    Strings.GetString(Strings.StringIndex._DialogNoFolderSelectedPleaseTryAgainHeader));
                return;
            }

            // The finally block restores the normal cursor even when processing throws.
            try
            {
                WaitCursor.DisplayWaitCursor();
                await ProcessSelectedFolder(path);
            }
            finally
            {
                WaitCursor.DisplayDefaultCursor();
            }
        }
        private async Task ProcessSelectedFolder(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                // The path is saved to user settings before the scan, so it is kept even if the
                // scan fails.
                Settings.Default.PreviousFolder = path;
                Settings.Default.Save();

                var folder = new FolderAttribs();
                folder.FolderPath = path;
                folder.FilesInFolderDirectory = new List<Files>();

                var config = new HitachiConfig
                {
                    TargetFolderPath = path,
                    IsWithPerformance = AppRunner.Settings.WithPerformanceCollection,
                };

                // Marks the collection as config-based for the later steps.
                _stateManager.Add("CollectionType", "config");
                // Nothing here cancels this source; its token only reaches the connect and query
                // calls.
                var cancellation = new CancellationTokenSource();
                try
                {
                    // No handler is attached to this progress object in this code.
                    var progress = new Progress<IProgressDetails>();
                    _assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(config, progress, cancellation.Token);


                    var info = await _assetAdaptor.QueryAsync<HitachiInformation>(progress, cancellation.Token);


                    // With no valid files the user is told, the adaptor is not stored and the
                    // folder list stays unchanged.
                    if (!info.ValidFiles.Any())
                    {
                        AppRunner.NoFilesDetected(path);
                    }
                    else
                    {
                        _stateManager.Add("AssetAdaptor", _assetAdaptor);
                        folder.FilesInFolderDirectory = info.ValidFiles.Select(i => new Files() { FilePath = i }).ToList();
                        UpdateSelectedFolder(folder);
                    }

                    // Clearing the typed path disables the Apply command again; the refresh runs
                    // whether or not files were found.
                    _viewModel.CurrentFolderPath = "";
                    ((Controls.Windows.Collectors._FolderSelection)_folderSelectionController.Panel).lsbFolder.Items.Refresh();
                }
                catch (Exception ex)
                {
                    // Any failure in connecting or querying ends here, so the method does not
                    // throw; ApplySelectedFolder's finally still resets the cursor.
                    this._progressModalController.ReportError("Error", ex.Message, null);
                }
            }
        }
        private void UpdateSelectedFolder(FolderAttribs folder)
        {
            folder.RemoveButtonText = Strings.GetString(Strings.StringIndex._IsHitchFolderSelectionRemoveBtnText);
            folder.RemoveButtonAction = new RelayCommand(param => RemoveSelectedFolder(param));
            folder.ShowMultiFileTypes = false;
            // The count text comes from TotalFileCount at this moment, e.g. "12 files".
            folder.FileCountString = $"{folder.TotalFileCount} files";

            // The collection holds at most one entry this way: an empty list gets the folder
            // added, otherwise index 0 is overwritten, so a new folder replaces the previous one.
            if (_viewModel.FolderAttribs.Count < 1)
            {
                _viewModel.FolderAttribs.Add(folder);
                return;
            }

            _viewModel.FolderAttribs[0] = folder;
        }
        private void RemoveSelectedPathFromDataContext(object objectValue)
        {
            var folder = (FolderAttribs)objectValue;
            // Reads the shared list of file paths kept under the "FilePath" key.
            var list = DataContexHelper.GetFromDataContextList<string>("FilePath");

            if (folder.FilesInFolderDirectory.Count() > 0)
            {
                foreach (var file in folder.FilesInFolderDirectory.ToList())
                {
                    // A null or empty list is checked per file, so nothing is removed and the list
                    // is written back unchanged.
                    if (list != null && list.Count > 0)
                    {
                        list.Remove(file.FilePath);
                    }
                }
            }

            // The list is written back even when the folder had no files.
            DataContexHelper.AddOrUpdateToDataContext("FilePath", list);
        }


    }
}
