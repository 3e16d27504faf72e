/*
 * Performance-file step of the PowerMax flow. The user picks the performance archives (.zip) of the
 * array chosen on the SID step, and for PowerMax 4 also its implementation file (*impl*.bin). Each
 * archive is checked with the adaptor's PerformanceInformation query (it must hold files of the
 * chosen SID) and the implementation file with its PowerMaxImplFileInformation query. Next stores
 * the gather options (SID, archives, implementation file) and the configAndPerformance gather type
 * for the shared steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.PowerMax.Config;
using GartaTro.AssetType.PowerMax.Helpers;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.New
{
    public class PowerMaxPerfFileSelectionService : BaseModalService
    {
        private readonly PowerMaxPerfFileSelectionController _controller;
        private readonly StateManager _stateManager;
        private readonly ProgressModalController _progressModalController;
        private PerfFileSelectionViewModel _viewModel;

        public PowerMaxPerfFileSelectionService(PowerMaxPerfFileSelectionController controller, StateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
            _progressModalController = new ProgressModalController();
        }

        public PerfFileSelectionViewModel GetViewModel()
        {
            var viewModel = new PerfFileSelectionViewModel
            {
                HeaderText = Strings.GetString(StringIndex.Collect_Dcf_TitleText),
                ParagraphOneText = Strings.GetString(StringIndex.PerfFilePageParagraphOneTextVmax),
                BrowseForFileButtonText = Strings.GetString(StringIndex.BrowseForFileBtnStr),
                BackButtonText = Strings.GetString(StringIndex.BackBtnStr),
                CancelButtonText = Strings.GetString(StringIndex.ExitBtnStr),
                NextButtonText = Strings.GetString(StringIndex.NextBtnStr),
                IsBrowseButtonEnabled = true,
                IsNextButtonEnabled = false,
                WithPerformanceFlag = true,
                FileSelectionAttribute = new ObservableCollection<FileSelectionAttributeModel>(),
                ImplFileSelectionAttribute = new ObservableCollection<FileSelectionAttributeModel>()
            };

            viewModel.BrowseForFileButtonAction = new RelayCommand(x => viewModel.IsBrowseButtonEnabled, x => SelectPerformanceFiles(viewModel));
            viewModel.BrowseForImplFileButtonAction = new RelayCommand(x => SelectImplFile(viewModel));
            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true));
            viewModel.NextButtonAction = new RelayCommand(x => viewModel.IsNextButtonEnabled, x => GoNext(viewModel));

            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// The SID chosen on the SID step, which stores it in the gather options.
        /// </summary>
        private IEnumerable<string> GetSelectedSids()
        {
            var options = _stateManager.Get<object>("Options") as JObject;
            return options?.ToObject<PowerMaxGatherOptions>()?.SelectedSids ?? Enumerable.Empty<string>();
        }

        private IAssetAdaptor GetAdaptor() => _stateManager.Get<IAssetAdaptor>("AssetAdaptor");

        private void SelectPerformanceFiles(PerfFileSelectionViewModel viewModel)
        {
            var selectedFiles = UtilityHelper.OpenFileDialog(true, new List<string> { "zip" });
            foreach (var file in selectedFiles.Where(f => viewModel.FileSelectionAttribute.All(a => a.FilePath != f)))
            {
                PowerMaxPerformanceInformation information = null;
                var cancellationTokenSource = new CancellationTokenSource();
                _progressModalController.ShowProgress(Path.GetFileName(file), cancellationTokenSource,
                    async proc =>
                    {
                        var progress = new Progress<IProgressDetails>();
                        progress.ProgressChanged += (s, e) => proc.Report(e.ProgressPercentage);
                        information = await GetAdaptor().QueryAsync<PowerMaxPerformanceInformation>(new PowerMaxPerformanceOptions
                        {
                            ZipFile = file,
                            SelectedSymIds = GetSelectedSids(),
                            PerformanceDuration = TimeSpan.FromDays(7),
                            AreZipFilesRequired = false
                        }, progress, cancellationTokenSource.Token);
                    },
                    e => _progressModalController.ReportError(Strings.GetString(StringIndex.Invalid_FileFormat_Error_TitleText), e.Message),
                    () =>
                    {
                        var model = new FileSelectionAttributeModel
                        {
                            FilePath = file,
                            FileName = Path.GetFileName(file),
                            RemoveButtonText = Strings.GetString(StringIndex.RemoveBtnStr),
                            FileInformationMessage = $"{information.RangeStartDate:g} - {information.RangeEndDate:g}"
                        };
                        model.RemoveButtonAction = new RelayCommand(param => RemoveFile(viewModel.FileSelectionAttribute, (FileSelectionAttributeModel)param));
                        viewModel.FileSelectionAttribute.Add(model);
                        UpdateNextButton(viewModel);
                    });
            }
        }

        /// <summary>
        /// PowerMax 4 only: one implementation file that must name the chosen SID.
        /// </summary>
        private void SelectImplFile(PerfFileSelectionViewModel viewModel)
        {
            var selectedFiles = UtilityHelper.OpenFileDialog(false, new List<string> { "bin" });
            if (selectedFiles.Length == 0)
            {
                return;
            }

            var file = selectedFiles[0];
            bool symIdFound = false;
            var cancellationTokenSource = new CancellationTokenSource();
            _progressModalController.ShowProgress(Path.GetFileName(file), cancellationTokenSource,
                async proc =>
                {
                    symIdFound = await GetAdaptor().QueryAsync<bool>(new PowerMaxImplFileOptions
                    {
                        ImplFilePath = file,
                        SelectedSymId = GetSelectedSids().FirstOrDefault()
                    }, null, cancellationTokenSource.Token);
                },
                e => _progressModalController.ReportError(Strings.GetString(StringIndex.Invalid_FileFormat_Error_TitleText), e.Message),
                () =>
                {
                    if (!symIdFound)
                    {
                        AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.Invalid_FileFormat_Error_TitleText), Strings.GetString(StringIndex.Invalid_ImplFile_Error_DescText));
                        return;
                    }

                    var model = new FileSelectionAttributeModel
                    {
                        FilePath = file,
                        FileName = Path.GetFileName(file),
                        RemoveButtonText = Strings.GetString(StringIndex.RemoveBtnStr)
                    };
                    model.RemoveButtonAction = new RelayCommand(param => RemoveFile(viewModel.ImplFileSelectionAttribute, (FileSelectionAttributeModel)param));
                    viewModel.ImplFileSelectionAttribute.Clear();
                    viewModel.ImplFileSelectionAttribute.Add(model);
                    UpdateNextButton(viewModel);
                });
        }

        private void RemoveFile(ObservableCollection<FileSelectionAttributeModel> list, FileSelectionAttributeModel file)
        {
            list.Remove(file);
            UpdateNextButton(_viewModel);
        }

        /// <summary>
        /// Next needs at least one archive; PowerMax 4 also needs its implementation file.
        /// </summary>
        private void UpdateNextButton(PerfFileSelectionViewModel viewModel)
        {
            bool isPmax4 = _stateManager.Contains<CollectionType>("SelectedAssetType") && _stateManager.Get<CollectionType>("SelectedAssetType") == CollectionType.PMAX_4;
            viewModel.IsNextButtonEnabled = viewModel.FileSelectionAttribute.Count > 0 && (!isPmax4 || viewModel.ImplFileSelectionAttribute.Count > 0);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void GoNext(PerfFileSelectionViewModel viewModel)
        {
            var options = new PowerMaxGatherOptions
            {
                SelectedSids = GetSelectedSids().ToList(),
                PerformanceFiles = viewModel.FileSelectionAttribute.Select(f => f.FilePath).ToList(),
                SelectedImplFile = viewModel.ImplFileSelectionAttribute.Select(f => f.FilePath).FirstOrDefault()
            };

            _stateManager.Add("Options", JObject.FromObject(options));
            _stateManager.Add("CollectionType", "configAndPerformance");
            _controller.GoNext();
        }
    }
}
