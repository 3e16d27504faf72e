/*
 * Drives the legacy PowerMax/VMAX folder-selection step. The user picks one folder of performance
 * files, which is scanned, validated through the asset adaptor and then recorded for the next
 * step. Browse and Apply lead to ApplySelectedFolder and ProcessSelectedFolder, which reject
 * missing folders and folders that contain subdirectories, and collect the .ttp and .btp files,
 * plain or gzipped. UpdateSelectedFolder has the IAssetAdaptor from the state manager query those
 * files for the selected SymId, replaces the folder's file list with the paths it returns, stores
 * gather options under "Options", and adds the folder to _viewModel.FolderAttribs. The shared
 * "FilePath" data-context list is kept in step with folders as they are added and removed, and
 * Next copies the folders into AppRunner.Settings.FolderList before advancing.
 */
using SeltaRio.Controllers.Windows.Collectors.Storage.VMAX.PowerMaxLegacy;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Collectors;
using DotNetPLog;
using static DotNetPLog.Strings;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.PowerMax;
using GartaTro.AssetType.PowerMax.Config;
using GartaTro.AssetType.PowerMax.Helpers;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SeltaRio.Services.Windows.Collectors.Storage.VMAX.PowerMaxLegacy
{
    public class PowerMaxLegacyFolderSelectionService : BaseModalService
    {
        readonly PowerMaxLegacyFolderSelectionController _powerMaxLegacyFolderSelectionController;
        /// <summary>
        /// Passed as the format argument to the error texts that are shown when no usable files are
        /// found.
        /// </summary>
        private const string supportLink = "https://support.vendor.example/hc/en-us/sections/1000000";
        /// <summary>
        /// Assigned at the end of GetViewModel. All private handlers read this field, so they only
        /// work after GetViewModel has run.
        /// </summary>
        private FolderSelectionViewModel _viewModel;
        /// <summary>
        /// Supplies the "AssetAdaptor" used for validation and receives the "CollectionType" and
        /// "Options" entries.
        /// </summary>
        private readonly IStateManager _stateManager;

        public PowerMaxLegacyFolderSelectionService(PowerMaxLegacyFolderSelectionController controller, SeltaRio.Services.Collectors.State.IStateManager stateManager)
        {
            _powerMaxLegacyFolderSelectionController = controller;
            _stateManager = stateManager;
        }

        public FolderSelectionViewModel GetViewModel()
        {
            var viewModel = GetVMAXLegacyViewModel();

            viewModel.SelectFolderButtonText = Strings.GetString(StringIndex.BROWSE);
            viewModel.ApplyFolderButtonText = Strings.GetString(StringIndex.BUTTONAPPLYDATA);
            viewModel.CancelButtonText = Strings.GetString(StringIndex.CANCEL);
            viewModel.NextButtonText = Strings.GetString(StringIndex.NEXT);

            viewModel.FolderAttribs = new ObservableCollection<FolderAttribs>();
            viewModel.CurrentFolderPath = "";

            // With this left false, Browse and Apply become disabled as soon as one folder is in
            // the list.
            var canSelectMultipleFolders = false;

            viewModel.SelectFolderButtonAction = new RelayCommand(x =>
                 {
                     return viewModel.FolderAttribs.Count < 1 || canSelectMultipleFolders;
                 },
                x =>
                {
                    FolderSelection();
                }
            );

            viewModel.ApplyFolderButtonAction = new RelayCommand
            (
                x =>
                {
                    // Apply needs a typed path, and it follows the same one-folder limit as
                    // Browse.
                    return !string.IsNullOrEmpty(viewModel.CurrentFolderPath) && (viewModel.FolderAttribs.Count < 1 || canSelectMultipleFolders);
                },
                x =>
                {
                    ApplySelectedFolder(viewModel.CurrentFolderPath);
                }
            );

            viewModel.BackAction = new Action<object>(
               (x) =>
               {
                   viewModel.FolderAttribs.Clear();
                   _powerMaxLegacyFolderSelectionController.GoBack();
               });

            viewModel.BackButtonAction = new RelayCommand
            (
                x => { return !string.IsNullOrEmpty(viewModel.BackButtonText); },
                x =>
                {
                    GoBackStep();
                }
            );

            // Don't forget to override back action if it was overriden by user
            if (viewModel.BackAction != null)
            {
                // BackAction was assigned just above, so this branch always runs. Back therefore
                // clears the folder list and calls the controller's GoBack directly, instead of
                // going through GoBackStep.
                viewModel.BackButtonAction = new RelayCommand
                (
                    x => { return !string.IsNullOrEmpty(viewModel.BackButtonText); },
                    viewModel.BackAction
                );
            }

            viewModel.CancelButtonAction = new RelayCommand(x =>
            {
                AppRunner.ResetCollectorProcess();
            });

            // Next is enabled only when at least one listed folder reports a TotalFileCount above
            // zero.
            viewModel.NextButtonAction = new RelayCommand(
                x => { return viewModel.FolderAttribs.Where(w => { return w.TotalFileCount > 0; }).ToList().Count > 0; },
                x =>
                {
                    GoNextStep(viewModel);
                });

            // The field and the returned object are the same instance, so the handlers' _viewModel
            // and the lambdas' viewModel refer to one object.
            _viewModel = viewModel;

            return viewModel;
        }

        #region Private Methods
        private FolderSelectionViewModel GetVMAXLegacyViewModel()
        {
            return new FolderSelectionViewModel
            {
                HeaderText = Strings.GetString(StringIndex.VMAX12BODY0),
                ParagraphOneText = Strings.GetString(StringIndex.VMAX12FOLDERPARATEXT1),
                ParagraphTwoAText = Strings.GetString(StringIndex.VMAX12FOLDERPARATEXT2A),
                BackButtonText = Strings.GetString(StringIndex.BACK),
                CurrentType = CollectionType.VMAX_1_2,
                IsLegacy = true
            };
        }

        private void FolderSelection()
        {
            var path = SeltaRio.Utility.Helper.UtilityHelper.OpenFolderDialog("");
            if (!string.IsNullOrEmpty(path))
            {
                ApplySelectedFolder(path);
            }
        }

        /// <summary>
        /// The pattern is filePrefix followed by ".*", top level only. A file is kept when its last
        /// extension or its last two extensions appear in fileTypes, or when fileTypes contains an
        /// empty string. For example, "a.btp.gz" has the extension ".gz", which is not listed, but
        /// ".btp" plus ".gz" gives ".btp.gz", which matches. "a.txt" is dropped.
        /// </summary>
        private List<string> GetFilesInDirectory(string path, string[] fileTypes, string filePrefix)
        {
            return Directory.GetFiles(path, $"{filePrefix}.*", SearchOption.TopDirectoryOnly)
                                .Where(s => fileTypes.Contains(Path.GetExtension(s)) || fileTypes.Contains(Path.GetExtension(Path.GetFileNameWithoutExtension(s)) + Path.GetExtension(s)) || fileTypes.Contains(""))
                                .ToList();
        }

        /// <summary>
        /// The command parameter is the FolderAttribs itself. Its paths are removed from the data
        /// context before it leaves the list, and the ListBox is then refreshed so it redraws. The
        /// cast assumes the controller's Panel is a _FolderSelection.
        /// </summary>
        private void RemoveSelectedFolder(object name)
        {
            RemoveSelectedPathFromDataContext(name);
            _viewModel.FolderAttribs.Remove((FolderAttribs)name);
            ((Controls.Windows.Collectors._FolderSelection)_powerMaxLegacyFolderSelectionController.Panel).lsbFolder.Items.Refresh();
        }

        /// <summary>
        /// Each folder is copied. When FileTypeOne is null, every file is kept; otherwise only
        /// files ending with FileTypeOne are kept when IsFileTypeOneChecked is set, and files
        /// ending with FileTypeTwo when it is not. The match ignores case.
        /// </summary>
        private void GoNextStep(FolderSelectionViewModel viewModel)
        {
            AppRunner.Settings.FolderList = new ObservableCollection<FolderAttribs>(
                viewModel.FolderAttribs.Select(s => new FolderAttribs()
                {
                    FileCountString = s.FileCountString,
                    FilesInFolderDirectory = new List<Files>(
                                                        s.FilesInFolderDirectory.Where(w => _viewModel.FileTypeOne == null || w.FilePath.EndsWith((s.IsFileTypeOneChecked ? _viewModel.FileTypeOne : _viewModel.FileTypeTwo), StringComparison.InvariantCultureIgnoreCase))
                                                        .Select(fi => fi)),
                    FolderPath = s.FolderPath,
                    RemoveButtonAction = s.RemoveButtonAction,
                    RemoveButtonText = s.RemoveButtonText
                })
            );

            _stateManager.Add("CollectionType", "configAndPerformance");
            // Both GoNextStep and GoBackStep copy the currently selected SymId to the "Old" key
            // before leaving the step.
            AppRunner.Settings.AddOrUpdateToDataContext("VMaxLegacy_OldSelectedSymId", AppRunner.Settings.GetFromDataContext<string>("VMaxLegacy_SelectedSymId"));
            _powerMaxLegacyFolderSelectionController.GoNext();
        }

        private void GoBackStep()
        {
            AppRunner.Settings.AddOrUpdateToDataContext("VMaxLegacy_OldSelectedSymId", AppRunner.Settings.GetFromDataContext<string>("VMaxLegacy_SelectedSymId"));
            _powerMaxLegacyFolderSelectionController.GoBack();
        }

        private void ApplySelectedFolder(string path)
        {
            // A typed path that does not exist shows an error, and nothing is added.
            if (!Directory.Exists(path))
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.SELECTEDFOLDERERRORTITLE),
                                    Strings.GetString(StringIndex.SELECTEDFOLDERERRORBODY));
                return;
            }

            ProcessSelectedFolder(path);
        }

        private void ProcessSelectedFolder(string path)
        {
            // An empty path is ignored. The check for subdirectories below rejects any folder that
            // has even one child directory.
            if (!string.IsNullOrEmpty(path))
            {
                // Check if it is the most most root folder 
                // Some instances the folder structure may or may not be within the root... so you could have full folder path like ../../2020_02/userSelectedPath or ../../userSelectedPath
                // To ensure that the selected path doesn't contain any folders, we'll check to see if there are any directories within the root. 
                if (Directory.GetDirectories(path).Any())
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.VMAXLSELECTEDFOLDERERRORTITLE),
                                    Strings.GetString(StringIndex.VMAXLSELECTEDFOLDERERRORBODY));
                    return;
                }

                // Save Previous Folder to Setting
                Properties.Settings.Default.PreviousFolder = path;
                // The accepted path is remembered in the user settings before any file checks, so
                // it is saved even if no usable files are found later.
                Properties.Settings.Default.Save();

                var folderAttribs = new FolderAttribs();
                folderAttribs.FolderPath = path;

                var fileTypes = new[]
                {
                    ".ttp", ".ttp.gz", ".btp", ".btp.gz"
                };
                // With the prefix "*", the search pattern becomes "*.*".
                var searchFilePrefix = "*";
                var allPossibleFilesInFolder = GetFilesInDirectory(path, fileTypes, searchFilePrefix);
                folderAttribs.FilesInFolderDirectory = allPossibleFilesInFolder.Select(s => new Files()
                {
                    FilePath = s,

                }).ToList();

                // A folder without matching files is not added and shows an error that includes
                // the support link.
                if (folderAttribs.TotalFileCount < 1)
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.NOFILEFOLDERSELERRORTITLE),
                        string.Format(Strings.GetString(StringIndex.CONTACTCUSTOMERONLY), supportLink));
                }
                else if (_viewModel.FileTypeOne != null)
                {
                    Files fileTypeFoundOne = folderAttribs.FilesInFolderDirectory.Find(w => w.FilePath.EndsWith(_viewModel.FileTypeOne, StringComparison.InvariantCultureIgnoreCase));
                    Files fileTypeFoundTwo = folderAttribs.FilesInFolderDirectory.Find(w => w.FilePath.EndsWith(_viewModel.FileTypeTwo, StringComparison.InvariantCultureIgnoreCase));
                    // A folder that holds both FileTypeOne and FileTypeTwo files is rejected.
                    // Otherwise IsFileTypeOneChecked is set only when a FileTypeOne file was
                    // found, and GoNextStep later filters on it.
                    if (fileTypeFoundOne != null && fileTypeFoundTwo != null)
                    {
                        AppRunner.DisplayErrorMessage("Invalid Selection", "Please only select a folder with ONLY " + _viewModel.FileTypeOne + " or " + _viewModel.FileTypeTwo + ". We do not allow mixed file types.");
                    }
                    else
                    {
                        folderAttribs.IsFileTypeOneChecked = fileTypeFoundOne == null ? false : true;
                        UpdateSelectedFolder(folderAttribs);
                    }
                }
                else
                {
                    UpdateSelectedFolder(folderAttribs);
                }
                
                // This runs whether or not the folder was accepted: the typed path is cleared and
                // the list is redrawn.
                _viewModel.CurrentFolderPath = "";
                ((Controls.Windows.Collectors._FolderSelection)_powerMaxLegacyFolderSelectionController.Panel).lsbFolder.Items.Refresh();
            }
        }

        private void UpdateSelectedFolder(FolderAttribs folder)
        {
            try
            {
                // The SymId chosen earlier in the wizard is read from the data context. It is used
                // both for validation and for the gather options below.
                var selectedSymId = AppRunner.Settings.GetFromDataContext<string>("VMaxLegacy_SelectedSymId");

                if (ValidateVmaxLegacyPerfFiles(folder, selectedSymId))
                {
                    folder.RemoveButtonText = Strings.GetString(StringIndex.CLEAR);
                    folder.RemoveButtonAction = new RelayCommand((param) =>
                        RemoveSelectedFolder(param));
                    folder.ShowMultiFileTypes = false;
                    // FolderProcess runs only after validation succeeds, so rejected folders never
                    // reach the list.
                    FolderProcess(folder);

                    // The count is formatted after validation replaced FilesInFolderDirectory, so
                    // it is based on the paths the adaptor returned, not on the first scan.
                    folder.FileCountString = string.Format(Strings.GetString(StringIndex.DETECTEDVMAXMFILES), folder.TotalFileCount);

                    //Finally Add it to list for options
                    PowerMaxGatherOptions options = new()
                    {
                        SelectedSids = Enumerable.Repeat(selectedSymId, 1),
                        PerformanceFiles = new List<string>(
                    folder.FilesInFolderDirectory.Select(file => file.FilePath)
                        )
                    };

                    // The options hold a single SID and every validated file path, and they are
                    // stored as a JObject under "Options".
                    _stateManager.Add("Options", JObject.FromObject((object)options));
                }
                else
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.NOFILEFOLDERSELERRORTITLE),
                                        string.Format(Strings.GetString(StringIndex.CONTACTCUSTOMERONLYLEGACY), supportLink));
                }

            }
            catch (Exception)
            {
                // Any exception is caught here, including a failure surfaced by the blocking
                // .Result inside ValidateVmaxLegacyPerfFiles. The user sees the unsupported-case
                // message.
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.NOFILEFOLDERSELERRORTITLE),
                                     string.Format(Strings.GetString(StringIndex.CASEIDUNSUPPORTED), supportLink));
            }

        }

        private bool ValidateVmaxLegacyPerfFiles(FolderAttribs folder, string selectedSymId)
        {
            // The adaptor is taken from the state manager under "AssetAdaptor", so that entry has
            // to be present before a folder is applied.
            var assetAdaptor = _stateManager.Get<IAssetAdaptor>("AssetAdaptor");

            PowerMaxLegacyPerformanceOptions powerMaxOptions = new()
            {
                FilePaths = new List<string>(
                    folder.FilesInFolderDirectory.Select(file => file.FilePath)
                        ),
                SelectedSymId = selectedSymId,
                FolderPath = folder.FolderPath,
            };

            var filesExtracted = new List<string>();
            
            // .Result blocks the calling thread until the query finishes. A failed task throws
            // here and is handled by the catch in UpdateSelectedFolder.
            var queriedPowerMaxFiles = assetAdaptor
                        .QueryAsync<PowerMaxLegacyPerformanceInformation>(powerMaxOptions, null, System.Threading.CancellationToken.None).Result;

            // A null result leaves the list empty, which makes the method return false.
            if (queriedPowerMaxFiles is not null)
                filesExtracted = queriedPowerMaxFiles.FilePaths;

            // The folder's file list is replaced by the adaptor's paths and no longer holds the
            // scanned ones.
            folder.FilesInFolderDirectory = filesExtracted.Select(s => new Files()
            {
                FilePath = s,
            }).ToList();


            if (!folder.FilesInFolderDirectory.Any())
                return false;

            // Only validated paths are recorded in the "FilePath" data context.
            AddOrUpdateDataContextForSelectedFilePath(folder.FilesInFolderDirectory.Select(x => x.FilePath).ToList());

            return true;

        }

        /// <summary>
        /// For a type that cannot have multiple folders, a second accepted folder replaces entry 0
        /// instead of being appended.
        /// </summary>
        private void FolderProcess(FolderAttribs folder)
        {
            if (!FolderSelectionHelper.CanHaveMultipleFolders(_viewModel.CurrentType) && _viewModel.FolderAttribs.Count > 0)
            {
                _viewModel.FolderAttribs[0] = folder;
            }
            else
            {
                _viewModel.FolderAttribs.Add(folder);
            }
        }

        /// <summary>
        /// Stale entries are pruned first. The new paths then come first and the earlier ones
        /// follow. Duplicates are not removed, so applying the same folder twice lists its paths
        /// twice.
        /// </summary>
        private void AddOrUpdateDataContextForSelectedFilePath(List<string> selectedFiles)
        {
            RemoveInvalidPathAlreadyExists();
            var fromContext = DataContexHelper.GetFromDataContextList<string>("FilePath");
            var arrayToAdd = selectedFiles;

            if (fromContext != null)
            {
                // Adding old files
                arrayToAdd.AddRange(fromContext);
            }

            DataContexHelper.AddOrUpdateToDataContext("FilePath", arrayToAdd);
        }

        private void RemoveInvalidPathAlreadyExists()
        {
            var fromContext = DataContexHelper.GetFromDataContextList<string>("FilePath");
            if (fromContext != null && fromContext.Count > 0)
            {
                // Only non-empty entries that no longer exist on disk are dropped. The list is
                // written back only when at least one entry was removed.
                if (fromContext.RemoveAll(fromContextIndex => !string.IsNullOrEmpty(fromContextIndex) && !File.Exists(fromContextIndex)) > 0)
                {
                    DataContexHelper.AddOrUpdateToDataContext("FilePath", fromContext);
                }
            }
        }

        private void RemoveSelectedPathFromDataContext(object objectValue)
        {
            var selectedFolderAttrib = (FolderAttribs)objectValue;
            var fromContext = DataContexHelper.GetFromDataContextList<string>("FilePath");

            if (selectedFolderAttrib.FilesInFolderDirectory.ToList().Count > 0)
            {
                // List.Remove drops only the first matching entry, so a path recorded twice keeps
                // one copy.
                selectedFolderAttrib.FilesInFolderDirectory.ToList().ForEach(selectedFiles =>
                {
                    if (fromContext != null && fromContext.Count > 0)
                    {
                        fromContext.Remove(selectedFiles.FilePath);
                    }
                });
            }

            // The list is written back even when nothing changed.
            DataContexHelper.AddOrUpdateToDataContext("FilePath", fromContext);

        }
        #endregion
    }
}
