/*
 * Drives the VMAX3 performance-file step of the collector wizard. GetViewModel builds the page and
 * wires its Browse, Back, Cancel and Next commands. Browse opens a zip picker, records the path in
 * the shared "FilePath" data-context list, and sends a ProcessTelemetryZip message to the first
 * target. That target reports back through a callback: progress messages update the bar, and the
 * completion message either shows an error or adds the file row and sends a SelectDateRange
 * message. _viewModel and _target are kept between these calls so the callbacks and the remove
 * action can reach the page and the target.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.Models.ViewModels.Collectors.Storage;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using static DotNetPLog.Strings;
using SeltaRio.Models.ViewModels.Collectors.Storage.VMAX;
using SeltaRio.Helper;

namespace SeltaRio.Services.Collectors
{
    public class VMAX3PerfFileSelectionService : BaseModalService
    {
        /// <summary>
        /// Gives access to the page panel, whose file list box is refreshed after a file is added
        /// or removed, and to the wizard's back and next navigation.
        /// </summary>
        private readonly VMAX3PerfFileSelectionController _vmax3PerfFileSelectionController;

        /// <summary>
        /// The page built by the last GetViewModel call. The callbacks and RemoveSelectedFile
        /// change this instance, so GetViewModel must run before either of them.
        /// </summary>
        private PerfFileSelectionViewModel _viewModel;
        private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;

        /// <summary>
        /// Set when Browse sends the zip for processing, and used again to send the date range, so
        /// both messages go to the same target.
        /// </summary>
        private DotNetPLog.Target _target;


        public VMAX3PerfFileSelectionService(VMAX3PerfFileSelectionController vmax3PerfFileSelectionController)
        {
            _vmax3PerfFileSelectionController = vmax3PerfFileSelectionController;
        }

        /// <summary>
        /// For any collection type other than VMAX_3, the page starts as a blank view model with
        /// only the shared buttons and commands set. The Cancel command has no CanExecute, so it is
        /// always enabled.
        /// </summary>
        public PerfFileSelectionViewModel GetViewModel()
        {
            PerfFileSelectionViewModel viewModel = new PerfFileSelectionViewModel();
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3)
                viewModel = GetVMAX3ViewModel();

            viewModel.BrowseForFileButtonText = Strings.GetString(StringIndex.FileSelection_BrowseForFile);
            viewModel.CancelButtonText = Strings.GetString(StringIndex.Cancel);
            viewModel.NextButtonText = Strings.GetString(StringIndex.Next);
            viewModel.FileSelectionAttribute = new System.Collections.ObjectModel.ObservableCollection<FileSelectionAttributeModel>();
            viewModel.BrowseForFileButtonAction = new RelayCommand(
                  x => viewModel.IsBrowseButtonEnabled,
                  x =>
                  {
                      FileSelectionProcess(viewModel);
                  }
            );
            viewModel.BackButtonAction = new RelayCommand(
                 x => CanGoBack(AppRunner.Settings.CurrentCollectionType),
                 x =>
                 {
                     GoBackStep(viewModel);
                 }
                );

            viewModel.CancelButtonAction = new RelayCommand(
                x =>
                {
                    AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
                });

            viewModel.NextButtonAction = new RelayCommand(
                x => viewModel.IsNextButtonEnabled,
                x =>
                {
                    GoNextStep(viewModel);
                }
                );

            // Stored so that the target callbacks and the remove action can update the page that
            // is on screen.
            _viewModel = viewModel;

            return _viewModel;
        }

        private PerfFileSelectionViewModel GetVMAX3ViewModel()
        {

            var viewModel = new PerfFileSelectionViewModel
            {
                HeaderText = Strings.GetString(StringIndex.VMAX3_PerfFileSelection_Header),
                ParagraphOneText = string.Format(Strings.GetString(StringIndex.VMAX3_PerfFileSelection_ParagraphText_One), CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_3)),
                ParagraphTwoText = Strings.GetString(StringIndex.VMAX3_PerfFileSelection_ParagraphText_Two),
                BackButtonText = Strings.GetString(StringIndex.Back),                
                ProcessingPerformanceFile = Strings.GetString(StringIndex.VMAX3_PerfFileSelection_ProcessPerformanceFile),
                IsProgressbarEnabled = false,
                IsBrowseButtonEnabled = true,
                IsNextButtonEnabled = false,
                WithPerformanceFlag = AppRunner.Settings.WithPerformanceCollection
            };
            return viewModel;
        }
        /// <summary>
        /// Returns an empty list for any type other than VMAX_3, so the dialog then gets no
        /// extension filter from this method.
        /// </summary>
        private List<string> GetValidFileTypes(CollectionType type)
        {
            List<string> validFileTypes = new List<string>();
            if (type == CollectionType.VMAX_3)
                validFileTypes.Add("zip");

            return validFileTypes;
        }

        private void FileSelectionProcess(PerfFileSelectionViewModel viewModel)
        {
            List<string> fileTypes = GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);
            var selectedFiles = UtilityHelper.OpenFileDialog(false, fileTypes, "*");

            // A cancelled dialog returns an empty array, and nothing changes in that case.
            if (selectedFiles.Length != 0)
            {
                AddOrUpdateDataContextForSelectedFilePath(selectedFiles);
                AppRunner.Settings.FileList = viewModel.FileSelectionAttribute;

                if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3)
                {
                    // Only the first target is used. If there is none, the path is still recorded
                    // but no processing starts and the progress bar stays hidden.
                    _target = _targetManager.GetTargets().FirstOrDefault();
                    if (_target != null)
                    {
                        _viewModel.IsProgressbarEnabled = true;
                        // Browse stays disabled while the zip is being processed and is enabled
                        // again only by an error result or by removing the file.
                        _viewModel.IsBrowseButtonEnabled = false;

                        // The JSON is assembled by hand, so each backslash in the Windows path is
                        // doubled to keep it a valid JSON string.
                        string vmax3ProcessTelemetryZip = "{\"messageName\" : \"Vmax-3-ProcessTelemetryZip\",\"data\":{\"selectedSid\" : \"" + AppRunner.Settings.GetFromDataContext<string>("Vmax3_SelectedSymId") + "\",\"telemetryZipPath\" :\"" + (selectedFiles[0].Replace("\\", "\\\\")) + "\"}}";
                        // The callback is set before the request is sent, so that no progress or
                        // completion message is missed. It captures the selected paths for use
                        // when the completion message arrives.
                        _targetManager.Target2GenericCallback = (topic, jsonPayload)
                        => this.InProgressCallBack(topic, jsonPayload, viewModel, selectedFiles);
                        _targetManager.DoTarget2GenericMethod(_target, vmax3ProcessTelemetryZip);
                    }
                }
            }
        }

        /// <summary>
        /// Called from a row's Remove command with that row's model. It drops the path from the
        /// data context and from the list, then returns the buttons to their state before any file
        /// was chosen.
        /// </summary>
        private void RemoveSelectedFile(object name)
        {
            RemoveSelectedPathFromDataContext(name);
            _viewModel.FileSelectionAttribute.Remove((FileSelectionAttributeModel)name);
            _viewModel.IsBrowseButtonEnabled = true;
            _viewModel.IsNextButtonEnabled = false;
            _vmax3PerfFileSelectionController.Panel.lsbFile.Items.Refresh();
        }

        /// <summary>
        /// Saves the current SID as the old SID and hands the file list to the settings. It also
        /// clears WithPerformanceCollection before moving on.
        /// </summary>
        protected void GoNextStep(PerfFileSelectionViewModel viewModel)
        {
            AppRunner.Settings.AddOrUpdateToDataContext<string>("Vmax3_OldSelectedSymId", AppRunner.Settings.GetFromDataContext<string>("Vmax3_SelectedSymId"));
            AppRunner.Settings.FileList = viewModel.FileSelectionAttribute;
            AppRunner.Settings.WithPerformanceCollection = false;
            _vmax3PerfFileSelectionController.GoNext(false, null);
        }

        private bool CanGoBack(CollectionType type)
        {
            if (CollectionType.VMAX_3 == type)
                return true;

            return false;
        }

        /// <summary>
        /// Restores WithPerformanceCollection only when the page was opened with it set. A false
        /// flag leaves the setting unchanged.
        /// </summary>
        private void GoBackStep(PerfFileSelectionViewModel viewModel)
        {
            if (viewModel.WithPerformanceFlag)
            {
                AppRunner.Settings.WithPerformanceCollection = viewModel.WithPerformanceFlag;
            }

            _vmax3PerfFileSelectionController.GoBack();
        }


        /// <summary>
        /// Topics other than the progress and completion topics are ignored.
        /// </summary>
        protected void InProgressCallBack(string topic, string jsonPayload, PerfFileSelectionViewModel viewModel, string[] selectedFilesPath)
        {
            if (topic == "Vmax-3-ProcessTelemetryZipOnProgress")
            {
                dynamic parsedJson = JsonConvert.DeserializeObject<object>(jsonPayload);
                // Only the text before the first '-' in PercentComplete is parsed, using the
                // invariant culture. A value such as "42.5" with no dash parses to 42.5.
                double progressValue = Convert.ToDouble(((Vmax3ProcessTelementryResponseModel)JsonConvert.DeserializeObject<Vmax3ProcessTelementryResponseModel>(parsedJson["data"].ToString())).PercentComplete.Split('-')[0], CultureInfo.InvariantCulture);
                UpdateProgressBar(progressValue, viewModel);
            }
            else if (topic == "Vmax-3-ProcessTelemetryZipOnComplete")
            {
                this.ProcessZipOnComplete(jsonPayload, viewModel, selectedFilesPath);
            }
        }

        public void UpdateProgressBar(double updateValue, PerfFileSelectionViewModel viewModel)
        {
            if (viewModel != null)
            {
                viewModel.UpdateProgress(updateValue);
            }
        }

        /// <summary>
        /// The progress bar is hidden first, whatever the result. Any Result other than the ones
        /// listed only hides the bar.
        /// </summary>
        private void ProcessZipOnComplete(string jsonPayload, PerfFileSelectionViewModel viewModel, string[] selectedFilesPath)
        {
            _viewModel.IsProgressbarEnabled = false;
            dynamic parsedJson = JsonConvert.DeserializeObject<object>(jsonPayload);
            Vmax3ProcessTelementryResponseModel responseModel = JsonConvert.DeserializeObject<Vmax3ProcessTelementryResponseModel>(parsedJson["data"].ToString());
            // Archive-level failures all share one message that includes the support site, and
            // Browse is enabled again so another file can be picked.
            if (responseModel.Result == "no_dcf_files" || responseModel.Result == "unexpected_dcf_filename_format" || responseModel.Result == "corrupt_zip" || responseModel.Result == "io_error")
            {
                _viewModel.IsBrowseButtonEnabled = true;
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.VMAX3_PerfFileSelection_MalformedArchiveHeader), Strings.GetString(StringIndex.VMAX3_PerfFileSelection_MalformedArchiveBody), CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_3), Strings.GetString(StringIndex.OK), false, null);
                return;
            }
            else if (responseModel.Result == "sid_not_found")
            {
                _viewModel.IsBrowseButtonEnabled = true;
                // The SID error message includes the SID that was selected earlier in the wizard.
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.VMAX3_PerfFileSelection_MalformedArchiveSidHeader), string.Format(Strings.GetString(StringIndex.VMAX3_PerfFileSelection_MalformedArchiveSidBody), AppRunner.Settings.GetFromDataContext<string>("Vmax3_SelectedSymId")), false, false, null, "");
                return;
            }
            else if (responseModel.Result == "success")
            {
                ProcessSuccessfulComplete(viewModel, selectedFilesPath, responseModel);
            }
        }

        /// <summary>
        /// Ranges longer than seven rounded days are cut to the last seven days before the end
        /// date. The user is shown the full original length and dates first. For example, a 10-day
        /// range ending 03/20 is reported as 10 days and then starts at 03/13.
        /// </summary>
        private void ProcessSuccessfulComplete(PerfFileSelectionViewModel viewModel, string[] selectedFilesPath, Vmax3ProcessTelementryResponseModel vmax3ProcessTelementryResponseModel)
        {
            // Both dates are parsed with the current culture.
            var beginDate = Convert.ToDateTime(vmax3ProcessTelementryResponseModel.AvailableDateRange.Begin);
            var endDate = Convert.ToDateTime(vmax3ProcessTelementryResponseModel.AvailableDateRange.End);
            var totalDays = GetNumberOfDays(beginDate, endDate);

            if (IsDateRangeMoreThenSeven(beginDate, endDate))
            {
                var startDate = GetStartDate(endDate);
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.VMAX3_DateRange_AvailableDate), string.Format(Strings.GetString(StringIndex.VMAX3_DateRange_AvailableDate_Message), totalDays, FormatDate(beginDate), FormatDate(endDate)), false, false, null, "");
                beginDate = startDate;
            }
            DisplaySelectedFileDetails(viewModel, selectedFilesPath, vmax3ProcessTelementryResponseModel, beginDate, endDate);

        }

        /// <summary>
        /// The file row is only added after a successful result, so the list holds at most this one
        /// processed zip.
        /// </summary>
        private void DisplaySelectedFileDetails(PerfFileSelectionViewModel viewModel, string[] selectedFilesPath, Vmax3ProcessTelementryResponseModel vmax3ProcessTelementryResponseModel, DateTime beginDate, DateTime endDate)
        {
            var fileSelectionAttributeModel = new FileSelectionAttributeModel();
            fileSelectionAttributeModel.FilePath = selectedFilesPath[0];
            fileSelectionAttributeModel.FileName = Path.GetFileName(selectedFilesPath[0]);
            fileSelectionAttributeModel.RemoveButtonText = Strings.GetString(StringIndex.FileSelection_Remove);
            fileSelectionAttributeModel.RemoveButtonAction = new RelayCommand(param =>
            {
                RemoveSelectedFile(param);
            });
            viewModel.FileSelectionAttribute.Add(fileSelectionAttributeModel);

            // This count is taken after any trim, so a trimmed range shows 7.
            double totalDays = GetNumberOfDays(beginDate, endDate);
            fileSelectionAttributeModel.FileInformationMessage = (FormatDate(beginDate) + " - " + FormatDate(endDate)) + " " + string.Format(Strings.GetString(StringIndex.VMAX3_DateRange_DateInterval), totalDays);

            // Only the begin date is converted to UTC and reformatted. The end is sent back
            // exactly as the target reported it.
            string formattedBeginDate = beginDate.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            string vmax3SelectDate = "{\"messageName\" : \"Vmax-3-SelectDateRange\",\"data\":{\"begin\": \"" + formattedBeginDate + "\",\"end\":\"" + vmax3ProcessTelementryResponseModel.AvailableDateRange.End + "\"}}";
            _targetManager.DoTarget2GenericMethod(_target, vmax3SelectDate);

            viewModel.IsNextButtonEnabled = true;
            // Queued so that WPF asks the commands' CanExecute again, which lets the Next button
            // pick up IsNextButtonEnabled.
            AppRunner.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
            _vmax3PerfFileSelectionController.Panel.lsbFile.Items.Refresh();
        }

        /// <summary>
        /// Works on the rounded day count. For example, 7.4 days rounds to 7 and is not trimmed,
        /// while 7.5 rounds to 8 under the default to-even rounding and is trimmed.
        /// </summary>
        private bool IsDateRangeMoreThenSeven(DateTime beginDate, DateTime endDate)
        {
            var days = GetNumberOfDays(beginDate, endDate);
            if (days > 7)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Spans under one day keep one decimal, so 12 hours gives 0.5. Longer spans are rounded to
        /// whole days, so 3.6 days gives 4.
        /// </summary>
        private double GetNumberOfDays(DateTime startDate, DateTime endDate)
        {
            var timeDifferenceSpan = endDate - startDate;

            if (timeDifferenceSpan.TotalDays < 1)
            {
                return Math.Round(timeDifferenceSpan.TotalDays, 1);
            }

            return Math.Round(timeDifferenceSpan.TotalDays);
        }

        private DateTime GetStartDate(DateTime date)
        {
            return date.AddDays(-7);
        }

        private string FormatDate(DateTime date)
        {
            return date.ToString("MM'/'dd'/'yyyy");
        }

        /// <summary>
        /// Stale entries are pruned first. The new selections are then placed ahead of the
        /// remaining existing paths.
        /// </summary>
        private void AddOrUpdateDataContextForSelectedFilePath(string[] selectedFiles)
        {
            RemoveInvalidPathAlreadyExists();
            var existingItems = DataContexHelper.GetFromDataContextList<string>("FilePath");
            var allItems = selectedFiles.ToList();
            if (existingItems != null)
            {
                allItems.AddRange(existingItems);
            }
            DataContexHelper.AddOrUpdateToDataContext("FilePath", allItems);
        }

        /// <summary>
        /// Removes data-context paths whose files no longer exist, saving the list after each
        /// removal. It loops over a copy, and count indexes the live list: count advances only when
        /// an item is kept, because a removal shifts the next item into the same index. Empty or
        /// null entries are kept.
        /// </summary>
        private void RemoveInvalidPathAlreadyExists()
        {
            var existingItems = DataContexHelper.GetFromDataContextList<string>("FilePath");
            int count = 0;
            if (existingItems != null && existingItems.Count > 0)
            {
                foreach (var item in existingItems.ToList())
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (!File.Exists(item))
                        {
                            existingItems.RemoveAt(count);
                            DataContexHelper.AddOrUpdateToDataContext("FilePath", existingItems);
                            if (existingItems.Count == 0)
                            {
                                // Stops early once the list is empty, since there is nothing left
                                // to check.
                                return;
                            }
                            continue;
                        }
                    }
                    count++;
                }
            }
        }

        /// <summary>
        /// Removes only the first entry whose full path matches the row's path. The match uses an
        /// ordinal, case-sensitive string comparison, so it returns right after one removal even if
        /// the path appears more than once.
        /// </summary>
        private void RemoveSelectedPathFromDataContext(Object objectValue)
        {
            var fileAttributes = (FileSelectionAttributeModel)objectValue;
            var existingItems = DataContexHelper.GetFromDataContextList<string>("FilePath");
            int count = 0;
            if (existingItems != null && existingItems.Count > 0)
            {
                foreach (var item in existingItems)
                {
                    string itemPath = string.IsNullOrEmpty(item) ? item : Path.GetFullPath(item);
                    string selectedFilePath = Path.GetFullPath(fileAttributes.FilePath);
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (itemPath.Equals(selectedFilePath))
                        {
                            existingItems.RemoveAt(count);
                            DataContexHelper.AddOrUpdateToDataContext("FilePath", existingItems);
                            return;
                        }
                    }
                    count++;
                }
            }
        }
    }
}
