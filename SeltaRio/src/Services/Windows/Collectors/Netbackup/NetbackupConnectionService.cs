/*
 * Drives the screen where the user supplies exported command output files. The view model lists
 * five required and many optional file names, all initially not found. BrowseFiles matches picked
 * files by name, marks the list entries as found and appends their paths to the first entry of
 * AppRunner.Settings.FolderList, which holds the selection. Next stays disabled until every
 * required name is found; ConnectToTarget then opens a files-collector asset inside a progress
 * modal and stores the adaptor and gather options in the state manager before advancing.
 */
namespace SeltaRio.Services.Windows.Collectors.Netbackup
{
    using DotNetPLog;
    using SeltaRio.Controllers.Modals.Workloads;
    using SeltaRio.Controllers.Windows.Collectors.Netbackup;
    using SeltaRio.Models.Commands;
    using SeltaRio.Models.ViewModels.Collectors;
    using SeltaRio.Services.Collectors.State;
    using SeltaRio.Services.Windows.Base;
    using SeltaRio.Utility;
    using SeltaRio.Utility.Enums;
    using SeltaRio.Utility.Helper;
    using GartaTro.AssetType.FilesCollector.Config;
    using GartaTro.Collector.Common.Helper;
    using GartaTro.Collector.Common.Interfaces;
    using GartaTro.Collector.Next.Interfaces;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;

    public sealed class NetbackupConnectionService : ServiceBase<
            NetbackupConnectionController,
            FileValidationViewModel
        >
    {
        private readonly NetbackupConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// Used as the asset type in the collector config, as the first ShowProgress argument and
        /// as the stored "AssetType" value.
        /// </summary>
        private const string AssetType = "NETBACKUP";

        public NetbackupConnectionService(
            NetbackupConnectionController controller,
            IStateManager stateManager)
            : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // SetViewModel both returns and assigns _viewModel; GetViewModel afterwards only
            // returns it.
            _viewModel = SetViewModel();
            _progressModalController = new ProgressModalController();
        }

        /// <summary>
        /// Return the file validation view model.
        /// </summary>
        /// <returns></returns>
        public override FileValidationViewModel GetViewModel()
        {
            return _viewModel;
        }

        public FileValidationViewModel SetViewModel()
        {
            FileValidationViewModel viewModel = new()
            {
                RequiredFilesList = BuildList(GetListOfFilesRequiredNetbackup()),
                OptionalFilesList = BuildList(GetListOfFilesOptionalNetbackup()),
                RequiredFilesTitle = "Required Files*",
                OptionalFilesTitle = "Optional Files",
                BrowseFilesButtonText = "Browse for Files",
                NextButtonText = Strings.GetString(Strings.StringIndex.LROCollectorNextButtonText),
                BackButtonText = Strings.GetString(Strings.StringIndex.LROCollectorBackButtonText),
                CancelButtonText = Strings.GetString(Strings.StringIndex.LROCollectorCancelButtonText)
            };
            // Every entry starts with IsFound false, so on first build the missing-files prompt is
            // always prepended while the required list is non-empty.
            viewModel.ParagraphOne = (viewModel.RequiredFilesList.Any(a => !a.IsFound) ? "Some required files are missing. To select the files, click \"Browse for Files.\" " : "") + "You may also upload optional files for more insight.";
            Action<object> backButtonAction = _ => _controller.GoBack();
            viewModel.BackButtonAction = new RelayCommand(backButtonAction);
            Action<object> cancelButtonAction = _ => AppRunner.ResetCollectorProcess();
            viewModel.CancelButtonAction = new RelayCommand(cancelButtonAction);
            // Reads _viewModel rather than the local variable, which works because _viewModel is
            // assigned below before any command can run; Next becomes executable once no required
            // entry is unfound.
            Predicate<object> canExecuteNextButton = x => _viewModel.RequiredFilesList.Where(w => w.IsFound == false).Count() == 0;
            Action<object> nextButtonAction = x => ConnectToTarget();
            viewModel.NextButtonAction = new RelayCommand(canExecuteNextButton, nextButtonAction);
            Action<object> browseFiles = x => BrowseFiles();
            viewModel.BrowseFilesButtonAction = new RelayCommand(browseFiles);

            _viewModel = viewModel;
            return viewModel;
        }

        private ObservableCollection<FileValidationListViewModel> BuildList(IEnumerable<string> list)
        {
            var resultList = new ObservableCollection<FileValidationListViewModel>();
            foreach (var listItem in list)
            {
                // Entries are keyed by bare file name, which BrowseFiles compares against
                // Path.GetFileName of each pick.
                FileValidationListViewModel fileEntry = new()
                {
                    IsFound = false,
                    IsRequired = false,
                    FileName = listItem
                };
                resultList.Add(fileEntry);
            }
            return resultList;
        }

        private void BrowseFiles()
        {
            // A list of filters to be utilized when opening a File Dialog
            List<string> typeFilters = GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);
            // Using the List of Filters, then open the Dialog where the User can select one or more files
            string[] files = UtilityHelper.OpenFileDialog(true, typeFilters, "*");
            // Assumes AppRunner.Settings.FolderList already has an entry at index 0; an empty
            // array of picks changes nothing.
            if (files.Length > 0)
            {
                // List of Files can come via Filter selection OR straight Text into File box
                foreach (string file in files)
                {
                    // Skip the file if it has already been selected.
                    if (AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Any(a => a.FilePath == file))
                    {
                        continue;
                    }

                    // Flag for the Optional Files
                    if (_viewModel.OptionalFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                    {
                        // Names are compared with ordinal, case-sensitive equality, so the folder
                        // does not matter but quick_date.OUT would not match; files that match
                        // neither list are dropped and never added to FolderList[0].
                        _viewModel.OptionalFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file)).IsFound = true;
                        // The duplicate check above compares full paths, so a same-named file from
                        // another folder is appended as well.
                        AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files { FilePath = file });
                    }
                    // Flag for the Required Files
                    else if (_viewModel.RequiredFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                    {
                        _viewModel.RequiredFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file)).IsFound = true;
                        AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files { FilePath = file });
                    }
                }

                // Runs after every browse; once no required entry is missing, the prompt switches
                // to invite Next.
                if (!_viewModel.RequiredFilesList.Any(a => !a.IsFound))
                {
                    _viewModel.IsErrored = true;
                    _viewModel.ParagraphOne = "You may also upload optional files for more insight, or click \"Next\" to continue.";
                }
            }
        }

        private List<string> GetValidFileTypes(CollectionType collectionType)
        {
            var list = new List<string>();
            // Only CollectionType.Networker and CollectionType.Netbackup get the "out" filter; any
            // other collection type passes an empty filter list.
            if (collectionType == CollectionType.Networker || collectionType == CollectionType.Netbackup)
            {
                list.Add("out");
            }
            return list;
        }

        private IEnumerable<string> GetListOfFilesRequiredNetbackup()
        {
            // Matched exactly against picked file names; all five must be found before Next is
            // enabled.
            yield return "quick_date.out";
            yield return "quick_timezone.out";
            yield return "quick_hostname.out";
            yield return "quick_bpconfig.out";
            yield return "quick_bpgetconfig.out";
        }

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


        private void ConnectToTarget()
        {
            // A fresh token source for each attempt, handed to both the modal and the connection
            // call.
            var tokenSource = new CancellationTokenSource();

            FilesCollectorConfig config = new FilesCollectorConfig
            {
                TargetFolder = "InstanceFiles",
                AssetType = AssetType
            };

            FilesCollectorGatherFilesOptions gatherOptions = new()
            {
                Files = AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Select(file => file.FilePath).ToArray(),
                IgnoreMissingFiles = true
            };


            _progressModalController.ShowProgress(
              AssetType,
              tokenSource,
              async (proc) =>
              {
                  // The collector reports IProgressDetails, and only ProgressPercentage is passed
                  // on to the modal.
                  var progress = new Progress<IProgressDetails>();
                  progress.ProgressChanged += (s, e) => proc.Report(e.ProgressPercentage);

                  // Uses the typed config overload, whereas NutanixConnectionService passes a type
                  // name and JSON.
                  IAssetAdaptor asset = await AppRunner.CollectorSession.MakeAssetConnectionAsync(
                      config,
                      progress, // IProgress
                      tokenSource.Token
                  );

                  // Unlike NutanixConnectionService, state is written inside the work delegate,
                  // right after the connection returns. It uses the same AssetAdaptor and
                  // CollectionType keys, plus the gather options as JSON and the asset type.
                  _stateManager.Add("AssetAdaptor", asset);
                  _stateManager.Add("CollectionType", "files");
                  _stateManager.Add("Options", JObject.FromObject(gatherOptions));
                  _stateManager.Add("AssetType", AssetType);
              },
              (e) =>
              {
                  _progressModalController.ReportError("Error", e.Message, e);
              },
              () =>
              {
                  // Only advances; the state it depends on was already written by the work
                  // delegate.
                  _controller.GoNext();
              });


        }

    }
}
