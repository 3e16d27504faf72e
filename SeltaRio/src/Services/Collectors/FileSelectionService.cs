/*
 * Builds and drives the file-selection step of a collector wizard, with texts, file filters and
 * checks chosen by AppRunner.Settings.CurrentCollectionType. GetViewModel must run first: it picks
 * the per-type texts, wires the button commands and stores the view model in _viewModel, which the
 * remove command later edits. Browsing runs FileSelectionProcess, which opens a dialog filtered by
 * the type's extensions and name prefix, records every chosen path in the shared data-context list
 * under the "FilePath" key, and then checks each file by type before it goes into
 * FileSelectionAttribute. Next hands that collection to AppRunner.Settings.FileList and, for
 * VMAX_1_2, runs further checks before the controller advances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotNetPLog;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using SeltaRio.Helper;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.Commands;
using System.Windows;
using SeltaRio.Services.Modals.Base;

namespace SeltaRio.Services.Collectors
{
    /// <summary>
    /// Service for the file-selection panel; it keeps two stores of chosen files, the view model's
    /// FileSelectionAttribute collection and the data-context "FilePath" path list, and its helper
    /// methods keep them roughly in step.
    /// </summary>
    public class FileSelectionService : BaseModalService
    {
        /// <summary>
        /// Compared with FileInfo.Length, so the limit is in bytes; a file of exactly this size is
        /// still accepted because the test is strictly greater than.
        /// </summary>
        private const long MAX_FILE_SIZE = 10000000000; // 10 GB

        /// <summary>
        /// Supplies the per-type support-site text that is formatted into paragraphs and passed
        /// along with error messages.
        /// </summary>
        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;

        /// <summary>
        /// Supplies navigation (GoBack, GoNext) and the panel whose list box is refreshed whenever
        /// the file list changes.
        /// </summary>
        protected FileSelectionController _controller;
        /// <summary>
        /// Set by GetViewModel to the last view model it built; RemoveSelectedFile removes entries
        /// from this instance rather than from one captured by a command.
        /// </summary>
        protected FileSelectionViewModel _viewModel;

        /// <summary>
        /// Constructor
        /// Initializes variables needed for the service
        /// </summary>
        /// <example>FileSelectionService service = new FileSelectionService(controller);</example>
        public FileSelectionService(FileSelectionController controller)
        {
            // Only the controller is stored here; _viewModel stays null until GetViewModel runs.
            _controller = controller;
        }

        /// <summary>
        /// Returns FileSelectionViewModel object corresponding to the AppRunner.Settings.CurrentCollectionType
        /// </summary>
        /// <example>SeltaRio.Models.ViewModels.Collectors.FileSelectionViewModel viewModel = GetViewModel();</example>
        /// <returns>FileSelectionViewModel</returns>
        public FileSelectionViewModel GetViewModel(bool isLegacy = false)
        {
            // Fallback for types without a builder below: an empty model that receives only the
            // common texts and commands set after the switch.
            FileSelectionViewModel viewModel = new FileSelectionViewModel();

            switch (AppRunner.Settings.CurrentCollectionType)
            {
                case CollectionType.ClariionVNX:
                    viewModel = GetClariionVNXViewModel();
                    break;

                // With isLegacy false, VMAX_1_2 gets exactly the VMAX_3 texts; only isLegacy true
                // selects the legacy paragraph.
                case CollectionType.VMAX_1_2:
                    viewModel = GetVMAXViewModel(isLegacy);
                    break;

                case CollectionType.VMAX_3:
                    viewModel = GetVMAX3ViewModel();
                    break;

                case CollectionType.Avamar:
                    viewModel = GetAvamarViewModel();
                    break;

                case CollectionType.Commvault:
                    viewModel = GetCommvaultViewModel();
                    break;

                case CollectionType.Networker:
                    viewModel = GetNetworkerViewModel();
                    break;

                case CollectionType.Netbackup:
                    viewModel = GetNetBackupViewModel();
                    break;

                case CollectionType.TSM:
                    viewModel = GetTSMViewModel();
                    break;

                case CollectionType.Veeam:
                    viewModel = GetVeeamViewModel();
                    break;

                case CollectionType.Hitachi:
                    viewModel = GetHitachiViewModel();
                    break;

                case CollectionType.XtremIO:
                case CollectionType.Unity:
                case CollectionType.WelleVex:
                case CollectionType.Dossier:
                case CollectionType.Squeeze:
                case CollectionType.Unknown:
                case CollectionType.NetApp:
                case CollectionType.Isilon:
                default:
                    break;
            }

            // Common texts
            viewModel.BrowseForFileButtonText = Strings.GetString(Strings.StringIndex.ButtonBrowseForFile);
            viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.ButtonCancel);
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext);
            // A new collection on every call, so files listed in an earlier view model are not
            // carried over; the data-context "FilePath" list is a separate store and is not
            // cleared here.
            viewModel.FileSelectionAttribute = new System.Collections.ObjectModel.ObservableCollection<FileSelectionAttributeModel>();

            _viewModel = viewModel;

            // The lambda captures this local viewModel, so files picked through Browse go into
            // this instance.
            viewModel.BrowseForFileButtonAction = new RelayCommand((x) =>
            {
                FileSelectionProcess(viewModel);
            });

            // The bool-returning lambda decides, through CanGoBack, whether Back is available, and
            // it re-reads the current collection type each time it is queried.
            viewModel.BackButtonAction = new RelayCommand(
                (x) => CanGoBack(AppRunner.Settings.CurrentCollectionType),
                (x) => {
                    _controller.GoBack();
                    });

            viewModel.CancelButtonAction = new RelayCommand((x) =>
            {
                AppRunner.ResetCollectorProcess();
            });

            // Next is available only once at least one file is listed; the Avamar branch of
            // FileSelectionProcess calls GoNextStep itself without passing through this test.
            viewModel.NextButtonAction = new RelayCommand(
                (x) => viewModel.FileSelectionAttribute.Count > 0, 
                (x) => {
                    GoNextStep(viewModel);
                    });

            return viewModel;
        }

        #region Private Methods

        /// <summary>
        /// Returns FileSelectionViewModel object regarding Clariion and VNX
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetClariionVNXViewModel()
        {
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathClariionVNX),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding Avamar
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetAvamarViewModel()
        {
            // No BackButtonText is set here, and CanGoBack also returns false for Avamar.
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathAvamar),
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding VMAX, either the legacy or the VMAX3 one
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetVMAXViewModel(bool isLegacy)
        {
            if (isLegacy)
                    return GetVMAXLegacyViewModel();

            return GetVMAX3ViewModel();
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding legacy VMAX
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetVMAXLegacyViewModel()
        {
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = string.Format(Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathVMAX), 
                CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_1_2)),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding VMAX3
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetVMAX3ViewModel()
        {
            // Also used for VMAX_1_2 when GetViewModel is called with isLegacy false.
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = string.Format(Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathVMAX3),CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_3)),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding Commvault
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetCommvaultViewModel()
        {
            // Uses the TabSelectFile header rather than the archive header, and sets no
            // back-button text.
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFile),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelOutputPathCommvault)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding Networker
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetNetworkerViewModel()
        {
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathNetworker),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding NetBackup
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetNetBackupViewModel()
        {
            // Shares the Networker paragraph key, so editing that string also changes the
            // NetBackup and TSM screens.
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathNetworker),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding TSM
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetTSMViewModel()
        {
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathNetworker),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding Veeam
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetVeeamViewModel()
        {
            // The paragraph reuses the TabSelectFile string instead of a Veeam-specific panel
            // text.
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.TabSelectFile),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns FileSelectionViewModel object regarding Hitachi
        /// </summary>
        /// <returns>FileSelectionViewModel</returns>
        private FileSelectionViewModel GetHitachiViewModel()
        {
            // Pairs the zip header with the ClariionVNX paragraph key.
            return new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileZip),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathClariionVNX),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack)
            };
        }

        /// <summary>
        /// Returns file extension types for the Collection Type
        /// </summary>
        /// <param name="type">CollectionType</param>
        /// <returns>List<string></returns>
        private List<string> GetValidFileTypes(CollectionType type)
        {
            // Extensions are returned without a leading dot; Hitachi and any unlisted type yield
            // an empty list.
            List<string> types = new List<string>();

            switch (type)
            {
                case CollectionType.ClariionVNX:
                    types.Add("zip");
                    types.Add("xml");
                    break;
                case CollectionType.Avamar:
                    // Multi-part extensions such as sql.gz and tar.gz are kept as one entry rather
                    // than split at the inner dot.
                    types.Add("sql.gz");
                    break;
                case CollectionType.VMAX_1_2:
                case CollectionType.VMAX_3:
                    types.Add("bin");
                    break;
                case CollectionType.Commvault:
                case CollectionType.Veeam:
                    types.Add("dmp");
                    types.Add("bak");
                    break;
                case CollectionType.Networker:
                case CollectionType.Netbackup:
                case CollectionType.TSM:
                    types.Add("tar.gz");
                    break;
                default:
                    break;
            }

            return types;
        }

        /// <summary>
        /// Returns the prefixes of valid file name
        /// </summary>
        /// <param name="type">CollectionType</param>
        /// <returns>string</returns>
        private string GetValidFilePrefix(CollectionType type)
        {
            // Each value is written as a wildcard pattern ending in *; unlisted types get a bare
            // *.
            string prefix = "";

            switch (type)
            {
                case CollectionType.Netbackup:
                    prefix = "quick_*";
                    break;
                case CollectionType.Networker:
                    prefix = "nwquick_*";
                    break;
                case CollectionType.TSM:
                    prefix = "LO_TSM_*";
                    break;
                default:
                    prefix = "*";
                    break;
            }

            return prefix;
        }

        /// <summary>
        /// Gets the list of files, check if there are valid with the Collection Type and handle error
        /// </summary>
        /// <param name="viewModel"></param>
        private void FileSelectionProcess(FileSelectionViewModel viewModel)
        {
            List<string> validFileTypes = GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);
            // The type's extension list and prefix go to the dialog, e.g. TSM gives ["tar.gz"] and
            // "LO_TSM_*"; an empty result array skips all processing below.
            string[] selectedFiles = UtilityHelper.OpenFileDialog(false, validFileTypes, GetValidFilePrefix(AppRunner.Settings.CurrentCollectionType));

            if (selectedFiles.Length > 0)
            {
                // Every chosen path is recorded before the per-file checks, so paths are taken out
                // again only by the too-large branch, the remove button, or later pruning once the
                // file no longer exists on disk.
                AddSelectedFilePathToDataContext(selectedFiles);

                foreach (string file in selectedFiles)
                {
                    FileSelectionAttributeModel model = new FileSelectionAttributeModel();
                    model.FilePath = file;
                    model.FileName = Path.GetFileName(file);
                    model.RemoveButtonText = Strings.GetString(Strings.StringIndex.ButtonX);
                    // The remove command receives the model itself as its parameter;
                    // RemoveSelectedFile and RemoveSelectedPathFromDataContext cast it back to
                    // FileSelectionAttributeModel.
                    model.RemoveButtonAction = new RelayCommand((param) =>
                    {
                        RemoveSelectedFile(param);
                    });

                    switch (AppRunner.Settings.CurrentCollectionType)
                    {
                        case CollectionType.Avamar:
                            string Msg = "";
                            // A valid Avamar file (status FileOpen) takes the list's one place and the
                            // wizard moves straight on, handing the list to the run as Next does.
                            DotNetPLog.DotNetPLog.AvamarValidationStatus avamarvalidationstatus = TargetManager.Instance.IsAvamarFileValid(model.FilePath, ref Msg);
                            if (avamarvalidationstatus != DotNetPLog.DotNetPLog.AvamarValidationStatus.FileOpen)
                            {
                                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.MessageInvalidInvArtifactsNotFound), Msg);
                            }
                            else
                            {
                                AddFileToViewModel(viewModel, model);
                                GoNextStep(viewModel);
                            }
                            break;
                        // These types go through ValidateFileName, which only VMAX_3 can fail; a
                        // passing file replaces the first list entry, so at most one file is kept
                        // for these types.
                        case CollectionType.VMAX_1_2:
                        case CollectionType.ClariionVNX:
                        case CollectionType.Networker:
                        case CollectionType.Netbackup:
                        case CollectionType.VMAX_3:
                        case CollectionType.Hitachi:
                            if (ValidateFileName(file, AppRunner.Settings.CurrentCollectionType))
                                AddFileToViewModel(viewModel, model);
                            else
                                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.MessageInvalidInputFileNameTitle),
                                    Strings.GetString(Strings.StringIndex.MessageInvalidInputFileName), CollectionTypeInstance.GetSupportSite(AppRunner.Settings.CurrentCollectionType));
                            break;
                        case CollectionType.Commvault:
                        case CollectionType.Veeam:
                            // FileInfo.Length reads the size from disk at this moment and throws
                            // FileNotFoundException if the file is gone.
                            FileInfo fileInfo = new FileInfo(file);

                            if (fileInfo.Length > MAX_FILE_SIZE)
                            {
                                // The collection type name is inserted by interpolation, e.g.
                                // "...associated with this Commvault installation...".
                                string errorMesage = string.Format($"Unfortunately, the SQL backup file associated with this {AppRunner.Settings.CurrentCollectionType} installation is too large for the GartaTro system to analyze.  The GartaTro team is working on a new method for collecting data which will resolve this problem, but it could be several weeks before the new implementation is ready.  We apologize for the inconvenience.");
                                AppRunner.DisplayErrorMessage("File Too Large Error", errorMesage, CollectionTypeInstance.GetSupportSite(AppRunner.Settings.CurrentCollectionType));
                                // The rejected path is taken back out of the data-context list,
                                // since AddSelectedFilePathToDataContext recorded it before this
                                // size check.
                                RemoveSelectedPathFromDataContext(model);
                            }
                            else
                            {
                                // An accepted file replaces any earlier one, so Commvault and
                                // Veeam also keep a single file.
                                AddFileToViewModel(viewModel, model);
                            }
                            break;

                        default:
                            // Types without a case here, such as TSM, append without replacing, so
                            // several files can accumulate in the list.
                            viewModel.FileSelectionAttribute.Add(model);
                            break;
                    }

                    // The panel's list box is refreshed after each file, whichever branch ran,
                    // including when the file was rejected.
                    _controller.Panel.lsbFile.Items.Refresh();

                }
            }
        }

        /// <summary>
        /// Add file to view model. If there are already files in view model, it will replace the first file
        /// </summary>
        /// <param name="viewModel">FileSelectionViewModel</param>
        /// <param name="newFile">FileSelectionAttributeModel</param>
        private void AddFileToViewModel(FileSelectionViewModel viewModel, FileSelectionAttributeModel newFile)
        {
            // Example: with entries A and B listed, adding C gives C and B; with an empty list, C
            // is simply added.
            if (viewModel.FileSelectionAttribute.Count > 0)
            {
                viewModel.FileSelectionAttribute[0] = newFile;
            }
            else
            {
                viewModel.FileSelectionAttribute.Add(newFile);
            }
        }

        /// <summary>
        /// Add selected file paths to datacontext
        /// </summary>
        /// <param name="selectedFiles"></param>
        private void AddSelectedFilePathToDataContext(string[] selectedFiles)
        {
            // Paths whose files no longer exist are pruned first, so stale entries from earlier
            // selections are not carried forward.
            RemoveInvalidPathAlreadyExists();
            List<string> filePaths = DataContexHelper.GetFromDataContextList<string>("FilePath");

            // A null or empty stored list is replaced by a new list of the selected paths;
            // otherwise the paths are appended with duplicates kept, e.g. stored [a] plus selected
            // [a, b] gives [a, a, b].
            if ((filePaths != null) && (filePaths.Count > 0))
            {
                filePaths.AddRange(selectedFiles);
                DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", filePaths);
            }
            else
            {
                DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", selectedFiles.ToList());
            }
        }

        /// <summary>
        /// Remove selected file from FileSelectionAttribute list
        /// </summary>
        /// <param name="name">FileSelectionAttributeModel</param>
        private void RemoveSelectedFile(object name)
        {
            // The data-context path is removed first, then the view-model entry, and the list box
            // is refreshed last so it shows the updated collection.
            RemoveSelectedPathFromDataContext(name);
            _viewModel.FileSelectionAttribute.Remove((FileSelectionAttributeModel)name);
            _controller.Panel.lsbFile.Items.Refresh();
        }

        /// <summary>
        /// GoNextStep method
        /// </summary>
        /// <param name="viewModel">FileSelectionViewModel</param>
        protected virtual void GoNextStep(FileSelectionViewModel viewModel)
        {
            // Assigns the same collection object, not a copy, so later changes to the view model's
            // list also show in Settings.FileList.
            AppRunner.Settings.FileList = viewModel.FileSelectionAttribute;

            if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_1_2)
            {
                // Reads the first entry; for VMAX_1_2 this step is reached through Next, whose
                // can-execute test requires at least one file.
                string filePath = AppRunner.Settings.FileList[0].FilePath;
                TargetManager targetManager = TargetManager.Instance;
                // True when any recorded path is missing on disk; the user is told, the missing
                // paths are pruned from the data context, and the wizard stays on this step.
                if (CheckSelectedFilePathExists())
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.MessageInvalidPath),Strings.GetString(Strings.StringIndex.MessageInvalidPathDesc));
                    RemoveInvalidPathAlreadyExists();

                    return;
                }

                // Each check returns early on failure, so GoNext runs only after all three
                // VMAX_1_2 checks pass, in this order.
                if (!targetManager.IsSymapiDbSupported(filePath))
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.MessageInvalidInvArtifactsNotFound),
                        Strings.GetString(Strings.StringIndex.MessageIncompatibleVMAXEmcGrabInstallation));
                    return;
                }

                if (!VMAXFileValidationHelper.IsMajorVersionSupported(filePath))
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.MessageInvalidInstallDirTitle), Strings.GetString(Strings.StringIndex.MessageInvalidInstallDirDesc));
                    return;
                }

                _controller.GoNext();
            }
            else
            {
                // Every other type advances without further checks here.
                _controller.GoNext();
            }
        }

        /// <summary>
        /// Determines if we will show the Back button.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool CanGoBack(CollectionType type)
        {
            // Only these six types report true; Avamar, Commvault, Veeam, Hitachi and every other
            // type report false.
            switch (type)
            {
                case CollectionType.VMAX_1_2:
                case CollectionType.ClariionVNX:
                case CollectionType.Networker:
                case CollectionType.Netbackup:
                case CollectionType.TSM:
                case CollectionType.VMAX_3:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Validates the selected file that it contains characters which could break the compression.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool ValidateFileName(string filePath, CollectionType collectionType)
        {
            // Only VMAX_3 files whose extension is ".bin" and whose name contains a space
            // are rejected. The extension match ignores case, so ".BIN" is treated the same, and every
            // other type always passes.
            if (collectionType == CollectionType.VMAX_3)
            {
                // Example: for VMAX_3, C:\in\sym api.bin has extension .bin and the name "sym
                // api.bin" contains a space, so it fails; C:\in\sym_api.BIN passes.
                if (string.Equals(Path.GetExtension(filePath), ".bin", StringComparison.OrdinalIgnoreCase) && Path.GetFileName(filePath).Contains(" "))
                {
                    return false;
                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// Removes from the data-context "FilePath" list every non-empty path whose file no longer
        /// exists, writing the list back after each removal.
        /// </summary>
        private void RemoveInvalidPathAlreadyExists()
        {
            List<string> listPath = DataContexHelper.GetFromDataContextList<string>("FilePath");

            if (null != listPath && listPath.Count > 0)
            {
                // The loop walks backwards so RemoveAt does not shift the entries still to be
                // visited; null or empty entries are left in place.
                for (int index = listPath.Count - 1; index >= 0; index--)
                {
                    string filePath = listPath[index];

                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath) == false)
                    {
                        listPath.RemoveAt(index);
                        DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", listPath);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first data-context path that refers to the same file as the given model,
        /// comparing full paths.
        /// </summary>
        private void RemoveSelectedPathFromDataContext(object objectValue)
        {
            FileSelectionAttributeModel attribute = (FileSelectionAttributeModel)objectValue;
            List<string> listPath = DataContexHelper.GetFromDataContextList<string>("FilePath");
            int index = 0;

            if (null != listPath && listPath.Count > 0)
            {
                foreach (string filePath in listPath)
                {
                    // Both sides are expanded with Path.GetFullPath, so a relative and an absolute
                    // spelling of the same file still match.
                    string existingFile = Path.GetFullPath(filePath);
                    string toRemove = Path.GetFullPath(attribute.FilePath);

                    if (!string.IsNullOrEmpty(filePath) && existingFile.Equals(toRemove))
                    {
                        listPath.RemoveAt(index);
                        DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", listPath);

                        // Leaving the foreach right after RemoveAt is required, because continuing
                        // to enumerate a List that has just been modified would throw
                        // InvalidOperationException.
                        break;
                    }
                    // The index is counted by hand so RemoveAt targets the same position the
                    // foreach has reached.
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any non-empty recorded path points to a file that does not
        /// exist, and false for a null or empty list.
        /// </summary>
        private bool CheckSelectedFilePathExists()
        {
            List<string> listPath = DataContexHelper.GetFromDataContextList<string>("FilePath");

            if (null != listPath && listPath.Count > 0)
            {
                foreach (string filePath in listPath)
                {
                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath) == false)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
