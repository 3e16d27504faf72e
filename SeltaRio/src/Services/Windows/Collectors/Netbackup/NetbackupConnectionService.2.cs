/*
 * Builds the NetBackup file-upload step. It lists the .out file names the step expects and lets
 * the user pick files from disk. Each picked file whose name matches an entry marks that entry
 * found and records its path in the first folder entry of the shared settings. Next stays disabled
 * until every required name is found. Next then opens a progress modal that connects a files
 * collector for the NETBACKUP asset type, stores the adaptor and gather options in the state
 * manager, and advances the controller.
 */
namespace SeltaRio.Services.Windows.Collectors.Netbackup
{
    using System;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using SeltaRio.Controllers.Windows.Collectors.Netbackup;
    using SeltaRio.Services.Windows.Base;
    using SeltaRio.Models.ViewModels.Collectors;
    using SeltaRio.Models.Commands;
    using SeltaRio.Services.Collectors.State;
    using SeltaRio.Utility.Helper;
    using SeltaRio.Utility.Enums;
    using GartaTro.Collector.Common.Helper;
    using GartaTro.Collector.Next.Interfaces;
    using SeltaRio.Controllers.Modals.Workloads;
    using System.Threading;
    using GartaTro.AssetType.FilesCollector.Config;
    using Newtonsoft.Json.Linq;
    using GartaTro.Collector.Common.Interfaces;
    using DotNetPLog;
    using SeltaRio.Controllers.Modals.File;
    using System.IO;

    public sealed class NetbackupConnectionService
        : ServiceBase<NetbackupConnectionController, FileValidationViewModel>
    {
        private readonly NetbackupConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        public NetbackupConnectionService(
            NetbackupConnectionController controller,
            IStateManager stateManager)
            : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // SetViewModel also assigns _viewModel itself, so both assignments leave the same
            // instance, which the Next predicate later reads.
            _viewModel = this.SetViewModel();
            _progressModalController = new ProgressModalController();
        }

        public override FileValidationViewModel GetViewModel()
        {
            return _viewModel;
        }

        /// <summary>
        /// Used as the collector's asset type and as the progress modal title, and stored under
        /// "AssetType" in the state manager.
        /// </summary>
        private const string AssetType = "NETBACKUP";

        /// <summary>
        /// Builds a fresh model with every entry marked not found. Calling it again replaces
        /// _viewModel and drops any found flags set by BrowseFiles.
        /// </summary>
        public FileValidationViewModel SetViewModel()
        {
            var viewModel = new FileValidationViewModel();
            viewModel.RequiredFilesList = BuildList(GetListOfFilesRequiredNetbackup());
            viewModel.OptionalFilesList = BuildList(GetListOfFilesOptionalNetbackup());
            viewModel.RequiredFilesTitle = "Required Files*";
            viewModel.OptionalFilesTitle = "Optional Files";
            viewModel.BrowseFilesButtonText = "Browse for Files";
            // Any unfound required entry prepends the browse hint. All five required entries start
            // unfound, so the hint is always present at this point, and BrowseFiles replaces the
            // text once all are found.
            viewModel.ParagraphOne = (viewModel.RequiredFilesList.Any(a => !a.IsFound) ? "Some required files are missing. To select the files, click \"Browse for Files.\" " : "") +
                "You may also upload optional files for more insight.";
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.Next);
            viewModel.BackButtonText = Strings.GetString(Strings.StringIndex.Back);
            viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.CancelCollection);

            Action<Object> backExecute = (x) => _controller.GoBack();
            viewModel.BackButtonAction = new RelayCommand(backExecute);

            Action<Object> cancelExecute = (x) => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, firstRun: true, updateProgressToCollect: true);
            viewModel.CancelButtonAction = new RelayCommand(cancelExecute);

            // Reads _viewModel rather than the local, so it checks whichever model SetViewModel
            // stored last. Next is enabled only when no required entry still has IsFound false.
            Predicate<Object> nextCanExecute = (x) => _viewModel.RequiredFilesList.Where(w => !w.IsFound).Count() == 0;
            Action<Object> nextExecute = (x) => ConnectToTarget();
            viewModel.NextButtonAction = new RelayCommand(nextCanExecute, nextExecute);

            Action<Object> browseFilesExecute = (x) => BrowseFiles();
            viewModel.BrowseFilesButtonAction = new RelayCommand(browseFilesExecute);
            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Wraps each name in an entry with both flags false, keeping the order in which the names
        /// are yielded.
        /// </summary>
        private ObservableCollection<FileValidationListViewModel> BuildList(IEnumerable<string> list)
        {
            var fileValidationList = new ObservableCollection<FileValidationListViewModel>();
            foreach (var item in list)
            {
                var model = new FileValidationListViewModel
                {
                    IsFound = false,
                    IsRequired = false,
                    FileName = item
                };
                fileValidationList.Add(model);
            }
            return fileValidationList;
        }

        /// <summary>
        /// Matches each picked file by its bare file name, checking the optional list first and
        /// then the required list. A match sets IsFound and appends the full path to FolderList[0],
        /// which must exist or the indexing throws. A path already recorded is skipped, so picking
        /// the same file twice records it once. A same-named file from another folder is recorded
        /// as well. Names matching neither list are ignored. Example: C:\x\quick_date.out marks the
        /// required quick_date.out entry found.
        /// </summary>
        private void BrowseFiles()
        {
            var validFileTypes = GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);
            string[] files = UtilityHelper.OpenFileDialog(true, validFileTypes, "*");
            // An empty array leaves the lists, the recorded paths and the paragraph unchanged.
            if (files.Length > 0)
            {
                foreach (var file in files)
                {
                    if (!AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Any(a => a.FilePath == file))
                    {
                        if (_viewModel.OptionalFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                        {
                            // The Any check above guarantees a match, and the listed names are
                            // distinct, so SingleOrDefault never yields null here.
                            _viewModel.OptionalFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file)).IsFound = true;
                            AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files { FilePath = file });
                        }
                        else if (_viewModel.RequiredFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                        {
                            _viewModel.RequiredFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file)).IsFound = true;
                            AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files { FilePath = file });
                        }
                    }
                }
                // Checked after every non-empty batch, so the paragraph switches to the Next
                // prompt once the last required name is found.
                if (!_viewModel.RequiredFilesList.Any(a => !a.IsFound))
                {
                    _viewModel.IsErrored = true;
                    _viewModel.ParagraphOne = "You may also upload optional files for more insight, or click \"Next\" to continue.";
                }
            }
        }

        /// <summary>
        /// Supplies the extensions offered by the file dialog: "out" for the Networker and
        /// Netbackup collection types, and an empty list for any other type.
        /// </summary>
        private List<string> GetValidFileTypes(CollectionType collectionType)
        {
            var validFileTypes = new List<string>();
            if (collectionType == CollectionType.Networker || collectionType == CollectionType.Netbackup)
            {
                validFileTypes.Add("out");
            }
            return validFileTypes;
        }

        /// <summary>
        /// These names are compared with == against Path.GetFileName of picked files, an ordinal
        /// case-sensitive comparison, so letter case must match exactly.
        /// </summary>
        private IEnumerable<string> GetListOfFilesRequiredNetbackup()
        {
            yield return "quick_date.out";
            yield return "quick_timezone.out";
            yield return "quick_hostname.out";
            yield return "quick_bpconfig.out";
            yield return "quick_bpgetconfig.out";
        }

        /// <summary>
        /// Files matching these names are recorded like required ones but never affect whether Next
        /// is enabled.
        /// </summary>
        private IEnumerable<string> GetListOfFilesOptionalNetbackup()
        {
            yield return "quick_bpminlicense.out";
            yield return "quick_bpretlevel.out";
            yield return "quick_bpstulist.out";
            yield return "quick_bpstulist_go.out";
            yield return "quick_bpclient.out";
            yield return "quick_bpplclients.out";
            yield return "quick_bppllist.out";
            yield return "quick_bppllistl.out";
            yield return "quick_bpimagelist.out";
            yield return "quick_bpimmedial.out";
            yield return "quick_bpmedialist.out";
            yield return "quick_bpmedialistsummary.out";
            yield return "quick_vmquery.out";
            yield return "quick_tpconfig.out";
            yield return "quick_tpconfig_virtualmachines.out";
            yield return "quick_tpconfig_diskarrays.out";
            yield return "quick_vmglob.out";
            yield return "quick_vmpool.out";
            yield return "quick_vmoprcmd.out";
            yield return "quick_vmoprcmd_devconfig.out";
            yield return "quick_nbdevquery_listdp.out";
            yield return "quick_nbdevquery_liststs.out";
            yield return "quick_nbdevquery_listdv_pt.out";
            yield return "quick_nbdevquery_listdv_pt_d.out";
            yield return "quick_nbdevquery_listdv_dd.out";
            yield return "quick_nbdevquery_listdv_dd_d.out";
            yield return "quick_nbdevquery_listdv_pd.out";
            yield return "quick_nbdevquery_listdv_pd_d.out";
            yield return "quick_nbdevquery_listdv_ad.out";
            yield return "quick_nbdevquery_listdv_ad_d.out";
            yield return "quick_nbdevquery_listglobals.out";
            yield return "quick_bpdbjobssummary.out";
            yield return "quick_bpdbjobs.out";
            yield return "quick_nbftconfig_listclients.out";
            yield return "quick_nbftconfig_listservers.out";
            yield return "quick_version.out";
            yield return "quick_time2.out";
            yield return "quick_windowsversion.out";
            yield return "quick_scriptVersion.out";
            yield return "quick_psversion.out";
        }

        /// <summary>
        /// Runs from the Next command. The gather options are built before the modal opens, so they
        /// reflect the paths recorded at click time.
        /// </summary>
        private void ConnectToTarget()
        {
            // A new source is created for each click. The modal receives it and the connection
            // call gets its token, so cancelling affects only this attempt.
            CancellationTokenSource initialConnectionCancellationTokenSource = new CancellationTokenSource();

            var filesCollectorOptions = new FilesCollectorConfig
            {
                TargetFolder = "InstanceFiles",
                AssetType = AssetType,
            };

            var gatherOptions = new FilesCollectorGatherFilesOptions
            {
                Files = AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Select(x => x.FilePath).ToArray(),
                IgnoreMissingFiles = true,
            };

            _progressModalController.ShowProgress(
               AssetType,
               initialConnectionCancellationTokenSource,
               async (processPercentageReport) =>
               {
                   // Progress<T> raises ProgressChanged through the context captured at
                   // construction, and each report's percentage is forwarded to the modal.
                   var progress = new Progress<IProgressDetails>();
                   progress.ProgressChanged += (s, e) => processPercentageReport.Report(e.ProgressPercentage);

                   var result = await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnectionAsync(
                                                filesCollectorOptions,
                                                progress,
                                                initialConnectionCancellationTokenSource.Token);
                   // These four entries are written inside the work lambda right after the
                   // connection returns, so they exist before the completion callback calls
                   // GoNext. If MakeAssetConnectionAsync throws, none of them is written. The
                   // gather options are stored as a JObject.
                   _stateManager.Add("AssetAdaptor", result);
                   _stateManager.Add("CollectionType", "files");
                   _stateManager.Add("Options", JObject.FromObject(gatherOptions));
                   _stateManager.Add("AssetType", AssetType);
               },
              (e) =>
              {
                  // The exception's message is shown under a fixed "Error" title.
                  _progressModalController.ReportError("Error", e.Message, e);
              },
              () =>
              {
                  // The controller advances only here, after the state entries have been written.
                  _controller.GoNext();
              });
        }
    }
}
