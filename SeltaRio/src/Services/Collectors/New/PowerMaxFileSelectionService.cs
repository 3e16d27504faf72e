/*
 * Drives the PowerMax file-selection step of the collector wizard: it builds the view model, lets
 * the user browse for a .bin file, and on Next opens an asset connection from that file. Browsing
 * appends every chosen path to the shared data-context list under "FilePath" and puts each
 * accepted file into the first slot of the view model's list, so the list shown holds at most one
 * entry. Next copies that list to AppRunner.Settings.FileList. ConnectToAdaptor then reads its
 * first path and runs the connection inside a progress modal. The work stores the adaptor under
 * "AssetAdaptor", and the completion callback records "AssetType" and moves to the next page.
 */
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Helper;
using SeltaRio.Models;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.PowerMax.Config;
using System.Collections.ObjectModel;
using DotNetPLog;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;


namespace SeltaRio.Services.Collectors.New
{
    public class PowerMaxFileSelectionService : BaseModalService
    {
        /// <summary>
        /// Set by GetViewModel and read by RemoveSelectedFile and the Next command, so both act on
        /// the view model built most recently.
        /// </summary>
        FileSelectionViewModel _viewModel;
        private readonly PowerMaxFileSelectionController _controller;
        private readonly ProgressModalController _progressModalController;
        private readonly StateManager _stateManager;
        /// <summary>
        /// Resolved from the shared singleton on each access; used here only for support-site text.
        /// </summary>
        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;

        public PowerMaxFileSelectionService(PowerMaxFileSelectionController controller, StateManager stateManager)
        {
            this._controller = controller;
            this._stateManager = stateManager;
            // Each service instance creates one progress modal controller, and every
            // ConnectToAdaptor call on this instance reuses it.
            _progressModalController = new ProgressModalController();
        }

        /// <summary>
        /// Builds a fresh view model on every call and replaces _viewModel. Next is enabled only
        /// while FileSelectionAttribute has at least one entry, which is what lets ConnectToAdaptor
        /// read the first file without a count check.
        /// </summary>
        public FileSelectionViewModel GetViewModel(bool isLegacy = false)
        {
            _viewModel = this.GetVMAX3ViewModel();
            _viewModel.BrowseForFileButtonText = Strings.GetString(Strings.StringIndex.BrowseForFileButtonText);
            _viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.CancelButtonText);
            _viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.NextButtonText);
            _viewModel.FileSelectionAttribute = new System.Collections.ObjectModel.ObservableCollection<FileSelectionAttributeModel>();
            _viewModel.BrowseForFileButtonAction =
                new RelayCommand(x =>
                {
                    FileSelectionProcess(_viewModel);
                });
            // Back is enabled only for the collection types accepted by CanGoBack. It is checked
            // against the current type each time the command's state is queried.
            _viewModel.BackButtonAction = new RelayCommand(x => CanGoBack(AppRunner.Settings.CurrentCollectionType),
                                                      x => this._controller.GoBack());
            // Cancel resets the whole collector run with no output option.
            _viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            _viewModel.NextButtonAction = new RelayCommand(x => _viewModel.FileSelectionAttribute.Count > 0, x => GoNextStep(_viewModel));
            return _viewModel;
        }
        /// <summary>
        /// The paragraph text is the localized template with the VMAX_3 support site passed as its
        /// format argument.
        /// </summary>
        private FileSelectionViewModel GetVMAX3ViewModel()
        {
            return new FileSelectionViewModel
            {
                HeaderText = Strings.GetString(Strings.StringIndex.VMAX3FileSelectionHeaderText),
                ParagraphOneText =
                    string.Format(Strings.GetString(Strings.StringIndex.VMAX3ParagraphOneText),
                        CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_3)),
                BackButtonText = Strings.GetString(Strings.StringIndex.PreviousButtonText),
            };
        }

        private void GoNextStep(FileSelectionViewModel viewModel)
        {
            // The view model's collection itself is assigned, not copied, so later removals on
            // this page also change Settings.FileList.
            AppRunner.Settings.FileList = viewModel.FileSelectionAttribute;
            ConnectToAdaptor();
        }

        /// <summary>
        /// Returns true as soon as any entry has a non-empty path that is missing on disk. It
        /// returns false for a null or empty list, or when every path either exists or is empty.
        /// </summary>
        private bool CheckSelectedFilePathExists()
        {
            ObservableCollection<FileSelectionAttributeModel> fileList = AppRunner.Settings.FileList;

            if (fileList != null && fileList.Count > 0)
            {
                foreach (var file in fileList)
                {
                    if (!string.IsNullOrEmpty(file.FilePath) && !File.Exists(file.FilePath))
                        return true;
                }
            }
            return false;
        }

        private void ConnectToAdaptor()
        {
            // Only the first file is used; the Next command's enable check guarantees at least one
            // entry.
            var filePath = AppRunner.Settings.FileList[0].FilePath;
            var cancellationTokenSource = new CancellationTokenSource();
            var config = new PowerMaxConfig()
            {
                SymApiDbBinPath = filePath
            };
            _progressModalController.ShowProgress("Loading Bin Data", cancellationTokenSource,
                async (proc) =>
                {
                    var reportedProgress = new Progress<IProgressDetails>();
                    // Passes only the percentage of each progress detail on to the modal's
                    // reporter; the detail's message is dropped.
                    reportedProgress.ProgressChanged += (s, e) =>
                        {
                            proc.Report(e.ProgressPercentage);
                        };
                    // The cancellation token comes from the same source that is handed to
                    // ShowProgress.
                    var assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(config, reportedProgress, cancellationTokenSource.Token);
                    _stateManager.Add("AssetAdaptor", assetAdaptor);
                },
                (ex) =>
                {
                    // The second callback takes the exception and shows its message through the
                    // modal's error report.
                    _progressModalController.ReportError("Error", ex.Message, ex);
                },
                            () =>
                            {
                                // The third callback records the asset type as "POWERMAX" before
                                // advancing the wizard.
                                _stateManager.Add("AssetType", "POWERMAX");
                                this._controller.GoNext();
                            }
                );
        }

        /// <summary>
        /// Returns true for six collection types (VMAX_1_2, ClariionVNX, Networker, Netbackup, TSM,
        /// VMAX_3) and false for every other type.
        /// </summary>
        private bool CanGoBack(CollectionType type)
        {
            bool backButtonEnabled;
            switch (type)
            {
                case CollectionType.VMAX_1_2:
                case CollectionType.ClariionVNX:
                case CollectionType.Networker:
                case CollectionType.Netbackup:
                case CollectionType.TSM:
                case CollectionType.VMAX_3:
                    backButtonEnabled = true;
                    break;
                default:
                    backButtonEnabled = false;
                    break;
            }
            return backButtonEnabled;
        }

        private void FileSelectionProcess(FileSelectionViewModel viewModel)
        {
            List<string> extensions = this.GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);
            // The dialog is filtered to the "bin" extension with the prefix "*".
            string[] selectedFiles = UtilityHelper.OpenFileDialog(false, extensions, this.GetValidFilePrefix(AppRunner.Settings.CurrentCollectionType));

            // An empty result leaves both the data context and the view model untouched.
            if (selectedFiles.Length == 0)
            {
                return;
            }

            // Every chosen path is appended to the data-context list here, before and regardless
            // of the per-file name check below.
            this.AddSelectedFilePathToDataContext(selectedFiles);

            foreach (var filePath in selectedFiles)
            {
                var fileSelectionAttributeModel = new FileSelectionAttributeModel();
                fileSelectionAttributeModel.FilePath = filePath;
                fileSelectionAttributeModel.FileName = System.IO.Path.GetFileName(filePath);
                fileSelectionAttributeModel.RemoveButtonText = Strings.GetString(Strings.StringIndex.DeleteFileRemoveButtonText);
                fileSelectionAttributeModel.RemoveButtonAction
                    = new RelayCommand(param => RemoveSelectedFile(param));

                // Example: "my array.bin" fails and shows the error dialog, while "array.bin"
                // passes and replaces any file already shown.
                var valid = this.ValidateFileName(filePath, AppRunner.Settings.CurrentCollectionType);
                if (valid)
                {
                    this.AddFileToViewModel(viewModel, fileSelectionAttributeModel);
                }
                else
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.FilenameHasSpacesErrorTitle),
                        Strings.GetString(Strings.StringIndex.FilenameHasSpacesErrorMessage),
                        CollectionTypeInstance.GetSupportSite(AppRunner.Settings.CurrentCollectionType),
                        Strings.GetString(Strings.StringIndex.OkButtonText));
                }
                // Refreshes the panel's list after each file, including rejected ones.
                this._controller.Panel.lsbFile.Items.Refresh();
            }
        }

        private List<string> GetValidFileTypes(CollectionType type)
        {
            return new List<string> { "bin" };
        }

        private string GetValidFilePrefix(CollectionType type)
        {
            return "*";
        }

        /// <summary>
        /// Prunes paths that no longer exist, then appends the new ones to the stored list. If no
        /// list is stored, or it is empty, it stores a new list instead.
        /// </summary>
        private void AddSelectedFilePathToDataContext(string[] selectedFiles)
        {
            this.RemoveInvalidPathAlreadyExists();
            List<string> fileList = DataContexHelper.GetFromDataContextList<string>("FilePath");
            if (fileList != null && fileList.Count > 0)
            {
                fileList.AddRange(selectedFiles);
                DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", fileList);
            }
            else
            {
                DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", selectedFiles.ToList());
            }
        }

        private void RemoveInvalidPathAlreadyExists()
        {
            List<string> fileList = DataContexHelper.GetFromDataContextList<string>("FilePath");
            if (fileList != null && fileList.Count > 0)
            {
                // Walks backwards so RemoveAt never shifts an entry still to be visited. Each
                // removal is written back at once, and an emptied list ends the walk.
                for (var index = fileList.Count - 1; index >= 0; index--)
                {
                    var file = fileList[index];
                    if (!string.IsNullOrEmpty(file) && !File.Exists(file))
                    {
                        fileList.RemoveAt(index);
                        DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", fileList);

                        if (fileList.Count == 0)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// name is the model bound to the clicked remove button. It is taken out of the data
        /// context by full path and out of the view model by reference.
        /// </summary>
        private void RemoveSelectedFile(object name)
        {
            this.RemoveSelectedPathFromDataContext(name);
            this._viewModel.FileSelectionAttribute.Remove((FileSelectionAttributeModel)name);
            this._controller.Panel.lsbFile.Items.Refresh();
        }

        /// <summary>
        /// Only .bin names that contain a space are rejected. The extension check ignores
        /// case, so ".BIN" with a space is rejected too.
        /// </summary>
        private bool ValidateFileName(string filePath, CollectionType collectionType)
        {
            if (Path.GetExtension(filePath).Equals(".bin", StringComparison.OrdinalIgnoreCase) && Path.GetFileName(filePath).Contains(" "))
            {
                return false;
            }

            return true;
        }

        private void RemoveSelectedPathFromDataContext(object objectValue)
        {
            FileSelectionAttributeModel objectToRemove = (FileSelectionAttributeModel)objectValue;
            List<string> fileList = DataContexHelper.GetFromDataContextList<string>("FilePath");
            var index = 0;
            if (fileList != null && fileList.Count > 0)
            {
                foreach (var file in fileList)
                {
                    // Both sides go through Path.GetFullPath so relative and absolute forms of one
                    // file match; the comparison itself is ordinal and case-sensitive.
                    var storedFullPath = Path.GetFullPath(file);
                    var removedFullPath = Path.GetFullPath(objectToRemove.FilePath);
                    if (!string.IsNullOrEmpty(file) && storedFullPath.Equals(removedFullPath))
                    {
                        // Only the first match is removed. Returning at once also avoids
                        // continuing a foreach over a list that was just changed, which would
                        // throw.
                        fileList.RemoveAt(index);
                        DataContexHelper.AddOrUpdateToDataContext<List<string>>("FilePath", fileList);
                        return;
                    }
                    index++;
                }
            }
        }

        private void AddFileToViewModel(FileSelectionViewModel viewModel, FileSelectionAttributeModel newFile)
        {

            // Replaces slot 0 instead of appending, so choosing another valid file swaps out the
            // current one and the list never exceeds one entry.
            if (viewModel.FileSelectionAttribute.Count > 0)
            {
                viewModel.FileSelectionAttribute[0] = newFile;
            }
            else
            {
                viewModel.FileSelectionAttribute.Add(newFile);
            }

        }
    }
}
