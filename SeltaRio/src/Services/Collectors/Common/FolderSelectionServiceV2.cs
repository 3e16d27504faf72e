/*
 * Runs the folder-picking step of a collector run: GetViewModel builds a per-type view model with
 * its button commands and keeps it in _viewModel, which every later handler reads. Picking or
 * applying a folder checks it, collects the files that match the type's name prefix and
 * extensions, and adds it to the list shown on screen. File paths are also kept in a shared
 * data-context list under the key "FilePath". That list is updated when a folder is accepted,
 * pruned of missing files, and cleaned when a folder is removed. Next copies the chosen folders,
 * filtered to the chosen file type, into AppRunner.Settings.FolderList and moves the controller
 * on.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Properties;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Inventory;
using GartaTro.Collector.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;


namespace SeltaRio.Services.Collectors.Common
{
    public class FolderSelectionServiceV2 : BaseModalService
    {
        /// <summary>
        /// Controller that owns the panel; used for back/next navigation and for refreshing the
        /// panel's folder list box.
        /// </summary>
        private FolderSelectionControllerV2 _folderSelectionController;
        /// <summary>
        /// View model from the latest GetViewModel call. Every handler below reads it, so
        /// GetViewModel must run before any command fires.
        /// </summary>
        private FolderSelectionViewModel _viewModel;

        public FolderSelectionServiceV2(FolderSelectionControllerV2 controller)
        {
            _folderSelectionController = controller;
        }

        /// <summary>
        /// Picks the per-type view model, then adds the shared button texts and commands. The
        /// commands capture the local viewModel and canSelectMultipleFolders in closures. For a
        /// single-folder type, Select and Apply are disabled once one folder is listed; Apply also
        /// needs a typed path. A type not in the switch gets a bare view model with only these
        /// shared settings.
        /// </summary>
        public FolderSelectionViewModel GetViewModel(CollectionType type, bool isLegacy = false)
        {
            FolderSelectionViewModel viewModel = new FolderSelectionViewModel();
            switch (type)
            {
                case CollectionType.ClariionVNX:
                    viewModel = GetClariionVNXViewModel();
                    break;
                case CollectionType.VMAX_1_2:
                    viewModel = GetVMAXViewModel(isLegacy);
                    break;
                case CollectionType.Networker:
                    viewModel = GetNetworkerViewModel();
                    break;
                case CollectionType.Netbackup:
                    viewModel = GetNetbackupViewModel();
                    break;
                case CollectionType.TSM:
                    viewModel = GetTSMViewModel();
                    break;
                case CollectionType.Hitachi:
                    viewModel = GetHitachiViewModel();
                    break;
            }
            viewModel.SelectFolderButtonText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_SELECT_FOLDER_WARREN_V2);
            viewModel.ApplyFolderButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_APPLY);
            viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_CANCEL);
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_NEXT);
            viewModel.FolderAttribs = new ObservableCollection<FolderAttribs>();
            viewModel.CurrentFolderPath = "";
            bool canSelectMultipleFolders = CanSelectMultipleFolders(type);
            viewModel.SelectFolderButtonAction = new RelayCommand((x) => viewModel.FolderAttribs.Count < 1 || canSelectMultipleFolders, (x) => FolderSelection());
            viewModel.ApplyFolderButtonAction = new RelayCommand((x) => !string.IsNullOrEmpty(viewModel.CurrentFolderPath) && (viewModel.FolderAttribs.Count < 1 || canSelectMultipleFolders), (x) => ApplySelectedFolder(viewModel.CurrentFolderPath));
            // The default Back goes through the controller. It is enabled only when the type set
            // BackButtonText, so a view model without that text (as built for Hitachi) leaves Back
            // disabled.
            viewModel.BackButtonAction = new RelayCommand((x) => !string.IsNullOrEmpty(viewModel.BackButtonText), (x) => _folderSelectionController.GoBack());
            // A type-specific BackAction replaces the controller's GoBack. The VMAX view models
            // use this to restart the collection flow.
            if (viewModel.BackAction != null)
            {
                viewModel.BackButtonAction = new RelayCommand((x) => !string.IsNullOrEmpty(viewModel.BackButtonText), viewModel.BackAction);
            }
            viewModel.CancelButtonAction = new RelayCommand((x) => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true));
            // Next is enabled only when at least one listed folder holds one or more files.
            viewModel.NextButtonAction = new RelayCommand((x) => viewModel.FolderAttribs.Where(w => w.TotalFileCount > 0).ToList().Count > 0, (x) => GoNextStep(viewModel));

            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Allows two mutually exclusive file types. FileTypeOne and FileTypeTwo drive the
        /// mixed-type check in ProcessSelectedFolder and the per-folder filtering in GoNextStep.
        /// </summary>
        private FolderSelectionViewModel GetClariionVNXViewModel()
        {
            return new FolderSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_DETAIL_VNX_V2),
                ParagraphAllowedTypes = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONLY_NAR_NAZ_FILE_TYPES_V2),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONE_VNX_V2),
                ParagraphTwoAText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_TWO_VNX_V2),
                ParagraphWarning = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_WARNING_V2),
                ParagraphThreeText = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_THREE_VNX_V2), "https://support.example/hc/en-us/articles/360047340713"),
                CurrentType = CollectionType.ClariionVNX,
                MultiFileTypes = true,
                FileTypeOne = ".NAR",
                FileTypeTwo = ".NAZ"
            };
        }

        /// <summary>
        /// The legacy flag picks between two text sets. It also reaches GetValidFileTypes through
        /// IsLegacy, which decides the accepted extensions.
        /// </summary>
        private FolderSelectionViewModel GetVMAXViewModel(bool isLegacy = false)
        {
            if (isLegacy)
                return GetVMAXLegacyViewModel();

            return GetVMAX3ViewModel();
        }

        /// <summary>
        /// Back on this screen resets the collector process and starts the
        /// CollectionType.VMAXPowerMax collection again, not the controller's previous step.
        /// </summary>
        private FolderSelectionViewModel GetVMAXLegacyViewModel()
        {
            return new FolderSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_DETAIL_VMAX_LEGACY_V2),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONE_VMAX_LEGACY_V2),
                ParagraphTwoAText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_TWO_VMAX_LEGACY_V2),
                ParagraphTwoBText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_THREE_VMAX_LEGACY_V2),
                BackButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_BACK2_V2),
                CurrentType = CollectionType.VMAX_1_2,
                IsLegacy = true,
                BackAction = (x) =>
                {
                    AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
                    AppRunner.ProceedToCollectionProcess(CollectionType.VMAXPowerMax);
                }
            };
        }

        /// <summary>
        /// Same back behaviour as the legacy view model. IsLegacy false makes GetValidFileTypes
        /// accept only ".zip".
        /// </summary>
        private FolderSelectionViewModel GetVMAX3ViewModel()
        {
            return new FolderSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_DETAIL_VMAX_V2),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONE_VMAX_V2),
                ParagraphTwoAText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_TWO_VMAX_V2),
                ParagraphTwoBText = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_THREE_VMAX_V2), "https://support.example/hc/en-us/articles/360016441354"),
                BackButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_BACK2_V2),
                CurrentType = CollectionType.VMAX_1_2,
                IsLegacy = false,
                BackAction = (x) =>
                {
                    AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
                    AppRunner.ProceedToCollectionProcess(CollectionType.VMAXPowerMax);
                }
            };
        }

        /// <summary>
        /// No BackAction is set, so Back falls through to the controller's GoBack and is enabled by
        /// the back text. Header and paragraph one are shared with the other backup types; only
        /// paragraph two and the type differ.
        /// </summary>
        private FolderSelectionViewModel GetNetworkerViewModel()
        {
            return new FolderSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_DETAIL_VNX_V2),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONE_BACKUP_V2),
                ParagraphTwoAText = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_TWO_BACKUP_V2), "https://support.example/hc/en-us/sections/360012122853"),
                BackButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_BACK2_V2),
                CurrentType = CollectionType.Networker
            };
        }

        private FolderSelectionViewModel GetNetbackupViewModel()
        {
            return new FolderSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_DETAIL_VNX_V2),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONE_BACKUP_V2),
                ParagraphTwoAText = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_TWO_BKPSERVER_V2), "https://support.example/hc/en-us/articles/360004137374"),
                BackButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_BACK2_V2),
                CurrentType = CollectionType.Netbackup
            };
        }

        /// <summary>
        /// Like the other backup types, but GetValidFilePrefix gives it its own prefix.
        /// CanHaveChildDirectories allows subfolders for it.
        /// </summary>
        private FolderSelectionViewModel GetTSMViewModel()
        {
            return new FolderSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_DETAIL_VNX_V2),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONE_BACKUP_V2),
                ParagraphTwoAText = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_TWO_TSM_V2), "https://support.example/hc/en-us/articles/360006447893"),
                BackButtonText = Strings.GetString(Strings.StringIndex.STR_FORMS_DIALOG_BUTTON_BACK2_V2),
                CurrentType = CollectionType.TSM
            };
        }

        /// <summary>
        /// Uses NotifyObject-wrapped texts instead of HeaderText, and sets FileTypeTwo only.
        /// Because FileTypeOne stays null, GoNextStep keeps every listed file for this type.
        /// </summary>
        private FolderSelectionViewModel GetHitachiViewModel()
        {
            return new FolderSelectionViewModel()
            {
                ConfPerfHeaderText = new NotifyObject<string> { Value = Strings.GetString(Strings.StringIndex.STR_FOLDERS_HIT_TITLE_V2) },
                ParagraphOneZipCsvText = new NotifyObject<string> { Value = Strings.GetString(Strings.StringIndex.STR_FOLDERS_PARAGRAPH_ONE_HITACHI_V2) },
                CurrentType = CollectionType.Hitachi,
                MultiFileTypes = true,
                FileTypeTwo = ".csv"
            };
        }

        /// <summary>
        /// Controls only the enable state of Select and Apply. ClariionVNX and VMAX_1_2 allow one
        /// folder; every other type, TSM and Hitachi included through default, allows several.
        /// </summary>
        private bool CanSelectMultipleFolders(CollectionType type)
        {
            switch (type)
            {
                case CollectionType.ClariionVNX:
                case CollectionType.VMAX_1_2:
                    return false;
                case CollectionType.Networker:
                case CollectionType.Netbackup:
                default:
                    return true;
            }
        }

        /// <summary>
        /// Extensions include the dot and are compared case-sensitively by the file filters. The
        /// default {""} makes those filters accept every file. The legacy two-part extensions such
        /// as ".ttp.gz" are matched by joining the inner and outer extensions.
        /// </summary>
        private string[] GetValidFileTypes(CollectionType type, bool isLegacy)
        {
            switch (type)
            {
                case CollectionType.ClariionVNX:
                    return new string[] { ".nar", ".naz" };
                case CollectionType.Hitachi:
                    return new string[] { ".csv", ".zip" };
                case CollectionType.VMAX_1_2:
                    {
                        if (isLegacy)
                            return new string[] { ".ttp", ".ttp.gz", ".btp", ".btp.gz" };

                        return new string[] { ".zip" };
                    }
                case CollectionType.Networker:
                case CollectionType.Netbackup:
                case CollectionType.TSM:
                    return new string[] { ".out" };
                default:
                    return new string[] { "" };
            }
        }

        /// <summary>
        /// Only Networker and Netbackup reject a folder that contains subfolders;
        /// ProcessSelectedFolder shows an error for them.
        /// </summary>
        private bool CanHaveChildDirectories(CollectionType type)
        {
            if (type == CollectionType.Networker || type == CollectionType.Netbackup)
                return false;
            return true;
        }

        /// <summary>
        /// The prefix becomes a search pattern by appending ".*". For example "quick_*" becomes
        /// "quick_*.*", and the default "*" becomes "*.*".
        /// </summary>
        private string GetValidFilePrefix(CollectionType type)
        {
            switch (type)
            {
                case CollectionType.Netbackup:
                    return "quick_*";
                case CollectionType.Networker:
                    return "nwquick_*";
                case CollectionType.TSM:
                    return "LO_TSM_*";
                default:
                    return "*";
            }
        }

        /// <summary>
        /// The dialog opens with an empty initial path. An empty result, as from a cancelled
        /// dialog, adds nothing.
        /// </summary>
        private void FolderSelection()
        {
            string selectedPath = UtilityHelper.OpenFolderDialog("");
            if (!string.IsNullOrEmpty(selectedPath))
            {
                ApplySelectedFolder(selectedPath);
            }
        }

        /// <summary>
        /// Searches only the top folder. A file passes when its last extension matches, or its last
        /// two extensions together match. For "a.ttp.gz", GetExtension gives ".gz" and the inner
        /// name "a.ttp" gives ".ttp", so ".ttp.gz" is tested. A "" entry in fileTypes lets every
        /// file through.
        /// </summary>
        private List<string> GetFilesInDirectory(string path, string[] fileTypes, string filePrefix)
        {
            return Directory.GetFiles(path, string.Format("{0}.*", filePrefix), SearchOption.TopDirectoryOnly)
                    .Where(s => fileTypes.Contains(Path.GetExtension(s))
                    || fileTypes.Contains(Path.GetExtension(Path.GetFileNameWithoutExtension(s)) + Path.GetExtension(s))
                    || fileTypes.Contains("")).ToList();
        }

        /// <summary>
        /// Same prefix and extension filter as GetFilesInDirectory, but it also records each file's
        /// length. ApplyFileSizeFilter needs that length to drop empty files.
        /// </summary>
        private List<Files> GetFileInfoInDirectory(string path, string[] fileTypes, string filePrefix)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            return dir.EnumerateFiles(string.Format("{0}.*", filePrefix), SearchOption.TopDirectoryOnly)
                    .Where((FileInfo f) => fileTypes.Contains(f.Extension) || fileTypes.Contains(Path.GetExtension(Path.GetFileNameWithoutExtension(f.Name)) + f.Extension)
                    || fileTypes.Contains("")).Select(s => new Files()
                    {
                        FilePath = s.FullName,
                        FileSize = s.Length
                    }).ToList();
        }

        /// <summary>
        /// Builds the file list for a folder laid out with a root configuration file and
        /// "*LDEVEachOfCU_dat" performance subfolders. The root must hold exactly one path
        /// containing "AllConf.csv"; otherwise the list comes back empty. The result is appended in
        /// place by GetFilesList.
        /// </summary>
        private List<string> GetCsvZipFilesInDirectory(string rootPath, string[] fileTypes, string filePrefix)
        {
            List<string> fileList = new List<string>();
                        
            List<string> hdtFolders = Directory.GetDirectories(rootPath).ToList();

            List<string> hdtperformance = Directory.GetDirectories(rootPath, "*LDEVEachOfCU_dat", SearchOption.TopDirectoryOnly).ToList();

            int hiconfig = Directory.GetFiles(rootPath).Where(s => s.Contains("AllConf.csv")).ToList().Count;
            // With performance collection on, the first performance subfolder must also hold more
            // than one prefixed file. If it does not, nothing is collected or registered.
            if (AppRunner.Settings.WithPerformanceCollection)
            {
                if (hdtperformance.Count > 0
                    && Directory.GetFiles(hdtperformance[0], string.Format("{0}.*", filePrefix), SearchOption.TopDirectoryOnly).ToList().Count > 1
                    && hiconfig == 1)
                {
                    GetFilesList(rootPath, filePrefix, fileTypes, fileList);

                    foreach (string file in hdtperformance)
                    {
                        GetFilesList(file, filePrefix, fileTypes, fileList);
                    }
                    // The root-folder and performance-folder files are registered together.
                    AddOrUpdateDataContextForSelectedFilePath(fileList);
                }
            }
            else if (hiconfig == 1)
            {
                GetFilesList(rootPath, filePrefix, fileTypes, fileList);
                AddOrUpdateDataContextForSelectedFilePath(fileList);

                foreach (string file in hdtperformance)
                {
                    GetFilesList(file, filePrefix, fileTypes, fileList);
                }
            }

            return fileList;
        }
        
        /// <summary>
        /// Appends matching files from one folder's top level to fileList. The extension is
        /// lower-cased before comparing. With performance collection on, every .csv or .zip is
        /// kept; otherwise only a file named exactly "AllConf.csv" is.
        /// </summary>
        private void GetFilesList(string rootPath, string filePrefix, string[] fileTypes, List<string> fileList)
        {
                foreach (string path in Directory.GetFiles(rootPath, string.Format("{0}.*", filePrefix), SearchOption.TopDirectoryOnly).ToList())
                {
                    if (fileTypes.Contains(Path.GetExtension(path).ToLower()))
                    {
                        if (AppRunner.Settings.WithPerformanceCollection)
                        {
                                fileList.Add(path);
                        }
                        else if (Path.GetFileName(path) == "AllConf.csv")
                        {
                            fileList.Add(path);
                        }
                    }
                }           
        }

        /// <summary>
        /// Called by a folder's Remove command, which passes that FolderAttribs in as the
        /// parameter. Its paths leave the shared list first, then the entry leaves the view model
        /// and the list box is redrawn.
        /// </summary>
        private void RemoveSelectedFolder(object name)
        {
            RemoveSelectedPathFromDataContext((FolderAttribs)name);
            _viewModel.FolderAttribs.Remove((FolderAttribs)name);
            ((_FolderSelection)(object)_folderSelectionController.Panel).lsbFolder.Items.Refresh();
        }

        /// <summary>
        /// Copies each listed folder into the run settings. Files are filtered to the folder's
        /// chosen type: FileTypeOne when IsFileTypeOneChecked is set, else FileTypeTwo. The check
        /// ignores case. When FileTypeOne is null, every file is kept. For example, a ClariionVNX
        /// folder flagged type one keeps only paths ending in ".NAR" or ".nar".
        /// </summary>
        private void GoNextStep(FolderSelectionViewModel viewModel)
        {
            AppRunner.Settings.FolderList = new ObservableCollection<FolderAttribs>(viewModel.FolderAttribs.Select((s) => new FolderAttribs()
            {
                FileCountString = s.FileCountString,
                FilesInFolderDirectory = new List<Files>(s.FilesInFolderDirectory.Where(w => _viewModel.FileTypeOne == null || w.FilePath.EndsWith(s.IsFileTypeOneChecked ? _viewModel.FileTypeOne : _viewModel.FileTypeTwo, StringComparison.InvariantCultureIgnoreCase)).Select(fi => fi)),
                FolderPath = s.FolderPath,
                RemoveButtonAction = s.RemoveButtonAction,
                RemoveButtonText = s.RemoveButtonText
            }));
            _folderSelectionController.GoNext();
        }

        private void ApplySelectedFolder(string path)
        {
            // A typed path that does not exist shows an error and leaves the list unchanged.
            // Picked and typed paths both go through this check.
            if (!Directory.Exists(path))
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.STR_FOLDERS_INVALID_FOLDER), Strings.GetString(Strings.StringIndex.STR_FOLDERS_SEARCH_THE_FOLDER_V2));
                return;
            }

            ProcessSelectedFolder(path);
        }

        /// <summary>
        /// The folder's path is saved as PreviousFolder before any file check, so it is remembered
        /// even when no files are found. CurrentFolderPath is cleared and the list box refreshed on
        /// every outcome except the subfolder rejection, which returns early.
        /// </summary>
        private void ProcessSelectedFolder(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (!CanHaveChildDirectories(_viewModel.CurrentType))
                {
                    if (Directory.GetDirectories(path).Count() > 0)
                    {
                        AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.STR_FOLDERS_SELECTED_HAS_FOLDERS_TITLE_V2), Strings.GetString(Strings.StringIndex.STR_FOLDERS_SELECTED_HAS_FOLDERS_V2));
                        return;
                    }
                }
                Settings.Default.PreviousFolder = path;
                Settings.Default.Save();
                FolderAttribs folder = new FolderAttribs();
                folder.FolderPath = path;
                var validFileTypes = GetValidFileTypes(_viewModel.CurrentType, _viewModel.IsLegacy);
                var filePath = GetValidFilePrefix(_viewModel.CurrentType);
                var fileSizeFilterEnabled = _targetManager.IsFeatureToggleEnabled("2019-12-11_LO-11433_ZERO_FILE_SIZE_FILTER");
                // This branch is chosen by AppRunner.Settings.CurrentCollectionType, not the view
                // model's type. Hitachi entries carry paths only, with no size.
                if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
                    folder.FilesInFolderDirectory = GetCsvZipFilesInDirectory(path, validFileTypes, filePath).Select(s => new Files { FilePath = s }).ToList();
                else
                {
                    // With the size filter toggle on, files are read with their sizes so that
                    // empty ones can be dropped.
                    if (fileSizeFilterEnabled)
                        folder.FilesInFolderDirectory = GetFileInfoInDirectory(path, validFileTypes, filePath);
                    else
                        folder.FilesInFolderDirectory = GetFilesInDirectory(path, validFileTypes, filePath).Select(s => new Files { FilePath = s }).ToList();
                }

                // The filter only changes ClariionVNX folders. Other types pass through unchanged
                // even when the toggle is on.
                if (fileSizeFilterEnabled)
                    ApplyFileSizeFilter(folder);

                // A folder left with no files is not listed; AppRunner.NoFilesDetected reports the
                // path instead.
                if (folder.TotalFileCount < 1)
                {
                    AppRunner.NoFilesDetected(path);
                }
                else if (_viewModel.FileTypeOne != null)
                {
                    Files typeOne = folder.FilesInFolderDirectory
                    .Where(w => w.FilePath.EndsWith(_viewModel.FileTypeOne, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    Files typeTwo = folder.FilesInFolderDirectory
                    .Where(w => w.FilePath.EndsWith(_viewModel.FileTypeTwo, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                    if (typeOne != null && typeTwo != null)
                    {

                        // Both file types in one folder are accepted only for Hitachi. Any other
                        // type shows the mixed-types error and does not list the folder.
                        if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
                        {
                            UpdateSelectedFolder(folder);
                        }
                        else
                        {
                            AppRunner.DisplayErrorMessage("Invalid Selection", "Please only select a folder with ONLY " + _viewModel.FileTypeOne + " or " + _viewModel.FileTypeTwo + ". We do not allow mixed file types.");
                        }
                    }
                    else
                    {
                        // With one type present, the flag records which one it was. A folder
                        // holding only ".NAZ" files gets false here, which later picks the NAZ
                        // count text and, in GoNextStep, FileTypeTwo.
                        folder.IsFileTypeOneChecked = typeOne != null;
                        UpdateSelectedFolder(folder);
                    }
                }
                else
                {
                    UpdateSelectedFolder(folder);
                }

                _viewModel.CurrentFolderPath = "";
                ((_FolderSelection)_folderSelectionController.Panel).lsbFolder.Items.Refresh();
            }
        }

        /// <summary>
        /// Drops zero-length files, for ClariionVNX only. It depends on FileSize being filled,
        /// which only GetFileInfoInDirectory does.
        /// </summary>
        private void ApplyFileSizeFilter(FolderAttribs folder)
        {
            if (_viewModel.CurrentType == CollectionType.ClariionVNX)
            {
                folder.FilesInFolderDirectory = folder.FilesInFolderDirectory.Where(w => w.FileSize > 0).ToList();
            }
        }

        /// <summary>
        /// Sets the Remove command, then hands the folder to FolderProcess and sets the file-count
        /// text for the type. A type with no case here gets Remove text and a command but is never
        /// added to the list.
        /// </summary>
        private void UpdateSelectedFolder(FolderAttribs folder)
        {
            folder.RemoveButtonText = Strings.GetString(Strings.StringIndex.STR_FOLDERS_REMOVE);
            folder.RemoveButtonAction = new RelayCommand((param) => RemoveSelectedFolder(param));
            folder.ShowMultiFileTypes = false;
            switch (_viewModel.CurrentType)
            {
                case CollectionType.ClariionVNX:
                    {
                        // Under this toggle, files are ordered by the date in their names and only
                        // the first seven calendar days are kept. An unparsable name gets
                        // DateTime.MaxValue, so it sorts last and falls outside the window.
                        if (_targetManager.IsFeatureToggleEnabled("VNX_FILE_LIMIT"))
                        {

                            var filesGroup = folder.FilesInFolderDirectory.Select(s => new
                            {
                                Name = s.FilePath,
                                Time = GetDateFromVnxPath(s.FilePath)
                            }).OrderBy(o => o.Time);
                            // The earliest time is MaxValue only when no file name gave a date.
                            var dateOne = filesGroup.FirstOrDefault().Time;
                            // No file name gave a date, so no file can be kept.
                            if (dateOne == DateTime.MaxValue)
                            {
                                AppRunner.NoFilesDetected(folder.FolderPath);
                                return;
                            }
                            // The window runs on whole dates: earliest day D at 23:00 keeps files
                            // dated D through D+6 and drops D+7 onward. The kept entries are new
                            // Files holding only the path, so any size read earlier is not carried
                            // over.
                            var filteredFilesGroup = filesGroup.Where(w => w.Time.Date >= dateOne.Date && w.Time.Date < dateOne.AddDays(7).Date).Select(s => new
                            {
                                s.Time,
                                File = new Files { FilePath = s.Name }
                            });
                            // The warning appears only when the window dropped at least one file.
                            // It reports the span from the earliest to the latest file, with the
                            // time zone read from the first kept file. If the user declines, the
                            // folder is not added.
                            if (folder.FilesInFolderDirectory.Select(s => s.FilePath).Except(filteredFilesGroup.Select(s => s.File.FilePath)).Any())
                            {
                                var lastFile = filesGroup.Last();
                                var timeZone = GetTimeZoneFromVnxPath(filteredFilesGroup.FirstOrDefault().File.FilePath);
                                if (!DateRangeTooLarge(dateOne, lastFile.Time, timeZone))
                                {
                                    return;
                                }
                            }
                            folder.FilesInFolderDirectory = filteredFilesGroup.Select(s => s.File).ToList();
                        }

                        // The sizes, the flag and the paths are final here, so FolderProcess
                        // records this filtered list.
                        FolderProcess(folder);
                        if (folder.IsFileTypeOneChecked)
                            folder.FileCountString = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_NAR_FILES), folder.TotalFileCount);
                        else
                            folder.FileCountString = string.Format("{0} NAZ files", folder.TotalFileCount);
                        break;
                    }
                case CollectionType.VMAX_1_2:
                    FolderProcess(folder);
                    if (_viewModel.IsLegacy)
                        folder.FileCountString = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_ZIP_FILES_CLASSIC), folder.TotalFileCount);
                    else
                        folder.FileCountString = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_ZIP_FILES), folder.TotalFileCount);
                    break;
                case CollectionType.Networker:
                    FolderProcess(folder);
                    folder.FileCountString = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_OUT_FILES), folder.TotalFileCount);
                    break;
                case CollectionType.Netbackup:
                    FolderProcess(folder);
                    folder.FileCountString = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_OUT_FILES), folder.TotalFileCount);
                    break;
                case CollectionType.TSM:
                    FolderProcess(folder);
                    folder.FileCountString = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_OUT_FILES), folder.TotalFileCount);
                    break;
                case CollectionType.Hitachi:
                    FolderProcess(folder);
                    if (folder.IsFileTypeOneChecked)
                        folder.FileCountString = string.Format(Strings.GetString(Strings.StringIndex.STR_FOLDERS_CSV_FILES), folder.TotalFileCount);
                    else
                        folder.FileCountString = string.Format("{0} files", folder.TotalFileCount);
                    break;
            }

        }
        /// <summary>
        /// Returns the answer from the warning dialog, and the caller keeps the folder only when it
        /// is true. The span shows as whole days plus leftover hours: start D 00:00 and end D+9
        /// 06:00 show "9 days 6 hours". The upload range shown is start to start plus daysMax.
        /// </summary>
        private bool DateRangeTooLarge(DateTime startDate, DateTime endDate, string timeZone)
        {
            int daysMax = 7;
            TimeSpan dateDifference = endDate - startDate;
            return AppRunner.DisplayWarningMessage("Performance Data Collection too large", string.Format("7 consecutive days of performance data is supported by the GartaTro Collector. The duration of data within the folder selected is {0} days {1} hours between start timestamp {2} and end timestamp {3} ({4})", dateDifference.Days, dateDifference.Hours, startDate.ConvertDateTimeToString(true), endDate.ConvertDateTimeToString(true), timeZone) + "\n\nIf you continue the first 7 days from " + startDate.ConvertDateTimeToString(true) + " to " + startDate.AddDays(daysMax).ConvertDateTimeToString(true) + " will be uploaded. Do you want to continue? (yes / no)");
        }

        /// <summary>
        /// Reads the timestamp from underscore-separated name parts: part 2 is the date and part 3
        /// the time as hour-minute-second. For "x_y_DATE_10-20-30_P05-30" it parses "DATE
        /// 10:20:30". The name needs at least four parts, and part 3 needs at least three dash
        /// pieces. A string TryParse rejects gives DateTime.MaxValue.
        /// </summary>
        private DateTime GetDateFromVnxPath(string path)
        {
            string[] nameArray = Path.GetFileNameWithoutExtension(path).Split('_');
            string[] time = nameArray[3].Split('-');
            if (DateTime.TryParse(nameArray[2] + " " + time[0] + ":" + time[1] + ":" + time[2], out DateTime fileTime))
            {
                return fileTime;
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Turns name part 4 into a UTC offset. A first piece starting with "P" gives "+" and any
        /// other letter gives "-". The rest of that piece is hours, and the second piece is
        /// minutes: "P05-30" gives "+05:30" and "M08-00" gives "-08:00".
        /// </summary>
        private string GetTimeZoneFromVnxPath(string path)
        {
            var timeZone = Path.GetFileNameWithoutExtension(path).Split('_')[4].Split('-');
            return string.Format("{0}{1}:{2}", timeZone[0].Substring(0, 1) == "P" ? "+" : "-", timeZone[0].Substring(1, timeZone[0].Count() - 1), timeZone[1]);
        }

        private void FolderProcess(FolderAttribs folder)
        {
            // Non-Hitachi paths are registered only once the folder is accepted and filtered.
            if (AppRunner.Settings.CurrentCollectionType != CollectionType.Hitachi)
                AddOrUpdateDataContextForSelectedFilePath(folder.FilesInFolderDirectory.Select(x => x.FilePath).ToList());
            // For a single-folder type, a new folder replaces the one in slot 0 instead of being
            // appended. The paths of the old folder are not removed from the data-context list
            // here.
            if (!FolderSelectionHelper.CanHaveMultipleFolders(_viewModel.CurrentType))
            {
                if (_viewModel.FolderAttribs.Count > 0)
                {
                    _viewModel.FolderAttribs[0] = folder;
                    return;
                }
            }
            _viewModel.FolderAttribs.Add(folder);

        }

        /// <summary>
        /// Stale entries are pruned first. The new paths are then placed ahead of the stored ones
        /// and written back under "FilePath". Duplicates are not merged, so applying the same
        /// folder twice stores its paths twice.
        /// </summary>
        private void AddOrUpdateDataContextForSelectedFilePath(List<string> selectedFiles)
        {
            RemoveInvalidPathAlreadyExists();

            var listOfFilePath = DataContexHelper.GetFromDataContextList<string>("FilePath");

            List<string> paths = new List<string>(selectedFiles);

            if (listOfFilePath != null)
            {
                paths.AddRange(listOfFilePath);
            }

            DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", paths);
        }

        /// <summary>
        /// Drops stored paths that are non-empty and no longer exist on disk. Empty entries stay.
        /// The list is written back only when something was removed.
        /// </summary>
        private void RemoveInvalidPathAlreadyExists()
        {
            var listOfFilePath = DataContexHelper.GetFromDataContextList<string>("FilePath");

            if (listOfFilePath != null)
            {
                if (listOfFilePath.Count > 0)
                {
                    if (listOfFilePath.RemoveAll(path => !string.IsNullOrEmpty(path) && !File.Exists(path)) > 0)
                    {
                        DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", listOfFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Removes one stored occurrence of each of the folder's file paths; a path stored twice
        /// keeps one copy. The list is written back in every case, including when none was stored.
        /// </summary>
        private void RemoveSelectedPathFromDataContext(object objectValue)
        {
            FolderAttribs folderAttribs = (FolderAttribs)objectValue;
            var listOfFilePath = DataContexHelper.GetFromDataContextList<string>("FilePath");
            if (folderAttribs.FilesInFolderDirectory.ToList().Count > 0)
            {
                foreach (var fileName in folderAttribs.FilesInFolderDirectory)
                {
                    if (listOfFilePath != null && listOfFilePath.Count > 0)
                    {
                        listOfFilePath.Remove(fileName.FilePath);
                    }
                }
            }

            DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", listOfFilePath);
        }
    }
}
