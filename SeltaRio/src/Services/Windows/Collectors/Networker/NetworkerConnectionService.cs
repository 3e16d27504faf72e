/*
 * Drives the Networker file-selection page. SetViewModel builds a list of required and optional
 * output files, all starting as not found. Browse lets the user pick .out files. Each file whose
 * name matches a list entry is marked found, and its path is added to the first folder in the
 * global settings. Next is enabled once every required file is found. It opens a files-collector
 * connection for these paths inside a progress modal, saves the adapter and the gather options in
 * the state manager, and then advances the controller.
 */
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Networker;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.FilesCollector.Config;
using GartaTro.Collector.Common.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace SeltaRio.Services.Windows.Collectors.Networker
{
    public sealed class NetworkerConnectionService : ServiceBase<NetworkerConnectionController,
        FileValidationViewModel>
    {
        private readonly NetworkerConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;
        /// <summary>
        /// The same value is used as the files-collector asset type, as the progress modal's label
        /// and as the "AssetType" state entry.
        /// </summary>
        private const string AssetType = "NETWORKER";

        public NetworkerConnectionService(NetworkerConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // The view model is built eagerly; GetViewModel only returns this stored instance.
            _viewModel = SetViewModel();
            _progressModalController = new ProgressModalController();
            
        }

        public override FileValidationViewModel GetViewModel()
        {
            return _viewModel;
        }
       
        /// <summary>
        /// SetViewModel also assigns _viewModel, which the Next predicate and BrowseFiles read, so
        /// a later call replaces the state they see.
        /// </summary>
        public FileValidationViewModel SetViewModel()
        {
            var viewModel = new FileValidationViewModel();
            // Both lists are built from fixed file names, so their contents and order are the same
            // on every call.
            viewModel.RequiredFilesList = BuildList(GetListOfFilesRequiredNetworker());
            viewModel.OptionalFilesList = BuildList(GetListOfFilesOptionalNetworker());
            viewModel.RequiredFilesTitle = "Required Files*";
            viewModel.OptionalFilesTitle = "Optional Files";
            viewModel.BrowseFilesButtonText = "Browse for Files";
            // Every entry starts as not found, so at construction the missing-files sentence is
            // always put in front of the optional-files text.
            viewModel.ParagraphOne = ((viewModel.RequiredFilesList.Any(a => !a.IsFound))
                    ? "Some required files are missing. To select the files, click \"Browse for Files.\""
                    : "") + "You may also upload optional files for more insight.";
            viewModel.NextButtonText = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.NEXT);
            viewModel.BackButtonText = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.BACK);
            viewModel.CancelButtonText = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.CANCEL);
            Action<object> goBack = x =>
            {
                _controller.GoBack();
            };
            viewModel.BackButtonAction = new RelayCommand(goBack);

            Action<object> cancel = x =>
            {
                AppRunner.ResetCollectorProcess();
                return;
            };
            viewModel.CancelButtonAction = new RelayCommand(cancel);
            // Reads _viewModel rather than the local variable, so it follows whichever view model
            // was assigned most recently; Next is enabled only when every required entry is found.
            Predicate<object> canNext = x => _viewModel.RequiredFilesList.Where(w => !w.IsFound).Count() == 0;
            Action<object> goNext = x =>
            {
                ConnectToTarget();
                return;
            };
            viewModel.NextButtonAction = new RelayCommand(canNext, goNext);

            Action<object> browseFiles = x =>
            {
                this.BrowseFiles();
            };
            viewModel.BrowseFilesButtonAction = new RelayCommand(browseFiles);

            _viewModel = viewModel;
            return viewModel;
        }


        /// <summary>
        /// Each name becomes an entry with IsFound and IsRequired set to false; an entry counts as
        /// required only by being in RequiredFilesList.
        /// </summary>
        private ObservableCollection<FileValidationListViewModel> BuildList(IEnumerable<string> list)
        {
            var observableCollection = new ObservableCollection<FileValidationListViewModel>();
            foreach (var item in list)
            {
                var thisItem = new FileValidationListViewModel()
                {
                    IsFound = false,
                    IsRequired = false,
                    FileName = item
                };
                observableCollection.Add(thisItem);
            }
            return observableCollection;
        }

        private void BrowseFiles()
        {
           
            // For Networker and Netbackup the dialog filter is the "out" extension; any other
            // collection type gives an empty list.
            var validTypes = GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);
            string[] selectedFiles = UtilityHelper.OpenFileDialog(true, validTypes, "*");
            // A cancelled dialog that returns no files leaves the lists and the paragraph
            // unchanged.
            if(selectedFiles.Length > 0)
            {
            foreach(var file in selectedFiles)
            {
                    // A path already in the first folder's list is skipped, so picking the same
                    // file twice adds no duplicate; FolderList must have at least one entry.
                    if (AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Any(a => a.FilePath == file)){

                    }

                    else if (_viewModel.OptionalFilesList.Any(a => a.FileName == Path.GetFileName(file)))
                    {
                        // Matching is done on the file name only; for example
                        // C:\data\nwquick_date.out matches the optional entry "nwquick_date.out".
                        // Names that are in neither list are ignored.
                        _viewModel.OptionalFilesList.SingleOrDefault(a => a.FileName == Path.GetFileName(file)).IsFound = true;
                        AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Models.ViewModels.Collectors.Files()
                        { 
                            FilePath = file,
                        });
                    } else if (_viewModel.RequiredFilesList.Any(a => a.FileName == Path.GetFileName(file)))
                    {
                        // Optional names are checked first, so this branch runs only for a name
                        // that is not optional; SingleOrDefault relies on each name appearing once
                        // in the list.
                        _viewModel.RequiredFilesList.SingleOrDefault(a => a.FileName == Path.GetFileName(file)).IsFound = true;
                        AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Models.ViewModels.Collectors.Files()
                        {
                            FilePath = file,
                        });
                    }

                }
                // Once no required entry is still missing, the view model's IsErrored flag is set
                // and the paragraph switches to the prompt to continue.
                if (!_viewModel.RequiredFilesList.Any(a => !a.IsFound))
                {
                    _viewModel.IsErrored = true;
                    _viewModel.ParagraphOne = "You may also upload optional files for more insight, or click \"Next\" to continue.";
                }

            }
        }

        /// <summary>
        /// Returns extensions without a dot, as the dialog helper expects; collection types other
        /// than the two listed get no filter.
        /// </summary>
        private List<string> GetValidFileTypes(CollectionType collectionType)
        {
            var list = new List<string>();
            if (collectionType == CollectionType.Networker
                || collectionType == CollectionType.Netbackup)
            {
                list.Add("out");
            }
            return list;
        }
        /// <summary>
        /// These names must match the selected files' names exactly for BrowseFiles to mark them
        /// found and for Next to be enabled.
        /// </summary>
        private IEnumerable<string> GetListOfFilesRequiredNetworker()
        {
            yield return "nwquick_mminfojobs.out";
            yield return "nwquick_nsradmin.out";
        }
        /// <summary>
        /// Optional files are only marked and sent when the user picks them; they never block Next.
        /// </summary>
        private IEnumerable<string> GetListOfFilesOptionalNetworker()
        {

            yield return "nwquick_date.out";
            yield return "nwquick_timezone.out";
            yield return "nwquick_hostname.out";
            yield return "nwquick_set.out";
            yield return "nwquick_nsrlic.out";
            yield return "nwquick_mminfojobs_long.out";
            yield return "nwquick_mminfomedia.out";
            yield return "nwquick_mminfosummary.out";
            yield return "nwquick_time2.out";
            yield return "nwquick_windowsversion.out";
            yield return "nwquick_scriptVersion.out";
            yield return "nwquick_psversion.out";

        }
        /// <summary>
        /// Starts a files-collector connection for the paths gathered so far, inside the progress
        /// modal.
        /// </summary>
        private void ConnectToTarget()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var config = new FilesCollectorConfig()
            {
                TargetFolder = "InstanceFiles",
                AssetType = AssetType,
            };

            // The path list is copied when Next is clicked. IgnoreMissingFiles asks the gather
            // step to skip any path that has disappeared since it was chosen.
            var gatherOptions = new FilesCollectorGatherFilesOptions()
            {
                Files = AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Select(file => file.FilePath).ToArray(),
                IgnoreMissingFiles = true
            };
            _progressModalController.ShowProgress(
                AssetType,
                cancellationTokenSource,
                async progress =>
                {
                    // The collector reports detailed progress, and only the percentage is
                    // forwarded to the modal.
                    var progressDetails = new Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails>();
                    progressDetails.ProgressChanged += (s, e) =>
                    {
                        progress.Report(e.ProgressPercentage);
                    };

                    var adapter = await AppRunner.CollectorSession
                        .MakeAssetConnectionAsync(config, progressDetails, cancellationTokenSource.Token);

                    // These entries are stored only after the connection succeeds. They hold the
                    // adapter, the collection kind "files", the serialized gather options and the
                    // asset type for later steps.
                    _stateManager.Add("AssetAdaptor", adapter);
                    _stateManager.Add("CollectionType", "files");
                    _stateManager.Add("Options", Newtonsoft.Json.Linq.JObject.FromObject(gatherOptions));
                    _stateManager.Add("AssetType", AssetType);
                },
                e =>
                {
                    _progressModalController.ReportError("Error", e.Message, e);
                },
                () =>
                {
                    // Unlike the Compellent page there is no choice to make after connecting, so
                    // the controller always gets false.
                    _controller.GoNext(false);
                });
        }
    }
}
