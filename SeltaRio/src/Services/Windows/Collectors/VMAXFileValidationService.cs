/*
 * File-validation step of the VMAX 1/2 flow (native engine). The step lists the telemetry files of
 * the chosen folder grouped by array ID (SID), each marked whether that SID is in the chosen SYMAPI
 * database file. The user picks one SID and, on legacy arrays, the telemetry file type (ttp or btp);
 * Next keeps only the files picked that way in the folder the native target is built from.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper.AssetType;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors
{
    public class VMAXFileValidationService : BaseModalService<VMAXFileValidationController, VMAXFileValidationViewModel>
    {
        private VMAXFileTypes _selectedFileType = VMAXFileTypes.None;

        public VMAXFileValidationService(VMAXFileValidationController controller) : base(controller)
        {
        }

        public VMAXFileValidationViewModel GetViewModel()
        {
            var viewModel = new VMAXFileValidationViewModel
            {
                HeaderText = Strings.GetString(StringIndex.VMAXFileValidation_Header),
                ParagraphOneText = Strings.GetString(StringIndex.VMAXFileValidation_ParagraphOneText),
                ColumnOneText = Strings.GetString(StringIndex.VMAXFileValidation_SymId),
                ColumnTwoText = Strings.GetString(StringIndex.VMAXFileValidation_TelemetryFileName),
                ColumnThreeText = Strings.GetString(StringIndex.VMAXFileValidation_SolutionsEnablerDBFile),
                YesText = "Yes",
                NoText = "No",
                FileTypeOneRadioButtonText = Strings.GetString(StringIndex.VMAXFileValidation_FileTypeOneRadioButtonText),
                FileTypeTwoRadioButtonText = Strings.GetString(StringIndex.VMAXFileValidation_FileTypeTwoRadioButtonText),
                BackButtonText = Strings.GetString(StringIndex.BackBtnStr),
                CancelButtonText = Strings.GetString(StringIndex.ExitBtnStr),
                NextButtonText = Strings.GetString(StringIndex.NextBtnStr),
                IsLegacy = new NotifyObject<bool> { Value = AppRunner.Settings.IsLegacy },
                FileResults = new ObservableCollection<VMAXFileValidationResultViewModel>(),
                // The SID rows are built by the step controller when the VMAX4 update is on, else by
                // the page itself.
                IsVmaxUpdateToggledOn = AppRunner.IsPmax4ToggleEnabled()
            };

            viewModel.FileTypeOne = new RadioButtonObject<VMAXFileTypes>(x => FileTypeSelected(VMAXFileTypes.ttp))
            {
                Text = viewModel.FileTypeOneRadioButtonText,
                Value = VMAXFileTypes.ttp,
                Group = "fileType"
            };
            viewModel.FileTypeTwo = new RadioButtonObject<VMAXFileTypes>(x => FileTypeSelected(VMAXFileTypes.btp))
            {
                Text = viewModel.FileTypeTwoRadioButtonText,
                Value = VMAXFileTypes.btp,
                Group = "fileType"
            };

            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true));
            viewModel.NextButtonAction = new RelayCommand(x => SelectedFiles(viewModel).Any(), x => GoNext(viewModel));
            viewModel.BackButton = new ButtonObject(x => _controller.GoBack()) { Text = viewModel.BackButtonText };
            viewModel.CancelButton = new ButtonObject(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true)) { Text = viewModel.CancelButtonText };
            viewModel.NextButton = new ButtonObject(x => GoNext(viewModel), x => SelectedFiles(viewModel).Any()) { Text = viewModel.NextButtonText };

            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// A SID's radio button was picked: its group becomes the selected one and its files are
        /// selected again for the current file type.
        /// </summary>
        public void SymIdSelected()
        {
            foreach (var result in _viewModel.FileResults.Where(r => r.SymId != null))
            {
                result.IsSelected = result.SymId.IsSelected.Value;
            }
            UpdateSelectedFiles();
        }

        public void FileTypeSelected(VMAXFileTypes fileType)
        {
            _selectedFileType = fileType;
            _viewModel.IsFileTypeOneChecked = fileType == VMAXFileTypes.ttp;
            UpdateSelectedFiles();
        }

        /// <summary>
        /// In the selected group, a file is taken when its SID is in the database and it has the
        /// chosen type (ttp/btp on legacy arrays, dcf otherwise); files of other groups are not.
        /// </summary>
        private void UpdateSelectedFiles()
        {
            var fileType = AppRunner.Settings.IsLegacy ? _selectedFileType : VMAXFileTypes.dcf;
            foreach (var result in _viewModel.FileResults)
            {
                foreach (var file in result.Files)
                {
                    file.IsSelected = result.IsSelected && file.InSolutionsDb && file.FileType == fileType;
                }
            }
        }

        private static System.Collections.Generic.IEnumerable<VMAXFileValidationFileResult> SelectedFiles(VMAXFileValidationViewModel viewModel)
        {
            return viewModel.FileResults?.SelectMany(r => r.Files).Where(f => f.IsSelected) ?? Enumerable.Empty<VMAXFileValidationFileResult>();
        }

        /// <summary>
        /// The native target is built from the first folder's files, so only the selected files
        /// are kept there.
        /// </summary>
        private void GoNext(VMAXFileValidationViewModel viewModel)
        {
            var selected = SelectedFiles(viewModel).Select(f => f.FilePath).ToList();
            AppRunner.Settings.FolderList[0].FilesInFolderDirectory = AppRunner.Settings.FolderList[0].FilesInFolderDirectory
                .Where(f => selected.Contains(f.FilePath)).ToList();
            _controller.GoNext();
        }
    }
}
