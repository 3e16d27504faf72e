/*
 * The file selection step of the session-based script collections (Networker and NetBackup, Unix
 * branch): the user picks the collection archive (nwquick_* / quick_* .tar.gz); Next connects the
 * files collector over the chosen files and stores the adaptor, gather type and options in the
 * flow's state, as the folder branch's connection step does. RestoreCollectionType puts the flow's
 * asset type back under "CollectionType", which the connection steps overwrite with the gather
 * type.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.FilesCollector.Config;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace SeltaRio.Services.Collectors.Common
{
    public class FileSelectionServiceV2 : BaseModalService
    {
        private readonly FileSelectionControllerV2 _controller;
        private readonly IStateManager _stateManager;
        private readonly CollectionType _collectionType;
        private readonly ProgressModalController _progressModalController = new ProgressModalController();
        private FileSelectionViewModel _viewModel;

        public FileSelectionServiceV2(FileSelectionControllerV2 controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
            _collectionType = stateManager.Get<CollectionType>("CollectionType");
        }

        public FileSelectionViewModel GetViewModel(bool isLegacy = false)
        {
            var viewModel = new FileSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TabSelectFileArchive),
                ParagraphOneText = Strings.GetString(Strings.StringIndex.PanelFileSelectOutputPathNetworker),
                BrowseForFileButtonText = Strings.GetString(Strings.StringIndex.ButtonBrowseForFile),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack),
                CancelButtonText = Strings.GetString(Strings.StringIndex.ButtonCancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),
                FileSelectionAttribute = new ObservableCollection<FileSelectionAttributeModel>()
            };
            viewModel.BrowseForFileButtonAction = new RelayCommand(x => FileSelectionProcess(viewModel));
            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess());
            // Next stays disabled until at least one file is in the list.
            viewModel.NextButtonAction = new RelayCommand(x => viewModel.FileSelectionAttribute.Count > 0, x => ConnectToTarget(viewModel));

            _viewModel = viewModel;
            return viewModel;
        }

        public void RestoreCollectionType()
        {
            _stateManager.Add("CollectionType", _collectionType);
        }

        private void FileSelectionProcess(FileSelectionViewModel viewModel)
        {
            string prefix = _collectionType == CollectionType.Networker ? "nwquick_*" : "quick_*";
            string[] selectedFiles = UtilityHelper.OpenFileDialog(false, new List<string> { "tar.gz" }, prefix);

            foreach (string file in selectedFiles)
            {
                var model = new FileSelectionAttributeModel()
                {
                    FilePath = file,
                    FileName = Path.GetFileName(file),
                    RemoveButtonText = Strings.GetString(Strings.StringIndex.ButtonX),
                    RemoveButtonAction = new RelayCommand(param => RemoveSelectedFile(param))
                };

                // One archive per collection: a new pick replaces the one in the list.
                if (viewModel.FileSelectionAttribute.Count > 0)
                    viewModel.FileSelectionAttribute[0] = model;
                else
                    viewModel.FileSelectionAttribute.Add(model);
            }
            ((_FileSelection)_controller.Panel).lsbFile.Items.Refresh();
        }

        private void RemoveSelectedFile(object item)
        {
            _viewModel.FileSelectionAttribute.Remove((FileSelectionAttributeModel)item);
            ((_FileSelection)_controller.Panel).lsbFile.Items.Refresh();
        }

        private void ConnectToTarget(FileSelectionViewModel viewModel)
        {
            string assetType = _collectionType == CollectionType.Networker ? "NETWORKER" : "NETBACKUP";
            var tokenSource = new CancellationTokenSource();
            var config = new FilesCollectorConfig()
            {
                TargetFolder = "InstanceFiles",
                AssetType = assetType
            };
            var gatherOptions = new FilesCollectorGatherFilesOptions()
            {
                Files = viewModel.FileSelectionAttribute.Select(file => file.FilePath).ToArray(),
                IgnoreMissingFiles = true
            };

            _progressModalController.ShowProgress(
                assetType,
                tokenSource,
                async proc =>
                {
                    var progress = new Progress<IProgressDetails>();
                    progress.ProgressChanged += (s, e) => proc.Report(e.ProgressPercentage);

                    var adaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(config, progress, tokenSource.Token);

                    _stateManager.Add("AssetAdaptor", adaptor);
                    _stateManager.Add("CollectionType", "files");
                    _stateManager.Add("Options", JObject.FromObject(gatherOptions));
                    _stateManager.Add("AssetType", assetType);
                },
                e => _progressModalController.ReportError("Error", e.Message, e),
                () => _controller.GoNext());
        }
    }
}
