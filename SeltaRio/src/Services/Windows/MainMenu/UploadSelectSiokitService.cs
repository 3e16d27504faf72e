/*
 * Builds the view model for the page that picks a siokit file and sends it for upload, and handles
 * choosing, clearing and submitting the file. GetViewModel sets the texts and blank fields, then
 * wires three commands that close over that one view model. Upload is enabled only when a path is
 * set and the controller's project name text box isn't empty, and clear is enabled only when a
 * path is set. GoToNext starts the upload with the path and project name, then moves the
 * controller to the next step.
 */
using System.IO;
using DotNetPLog;
using SeltaRio.Controllers.Windows.MainMenu;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Helper;

namespace SeltaRio.Services.Windows.MainMenu
{
    public class UploadSelectSiokitService : BaseModalService
    {
        private readonly UploadSelectSiokitController _controller;

        public UploadSelectSiokitService(UploadSelectSiokitController controller)
        {
            _controller = controller;
        }

        public UploadSelectSiokitViewModel GetViewModel()
        {
            var viewModel = new UploadSelectSiokitViewModel
            {
                UploadTitle = Strings.GetString((Strings.StringIndex) 737),
                UploadParagraphOne = Strings.GetString((Strings.StringIndex) 736),
                UploadBrowseButtonText = Strings.GetString((Strings.StringIndex) 247),
                UploadUploadButtonText = Strings.GetString((Strings.StringIndex) 338),
                IokitName = "",
                UploadInvalidFileName = "",
                UploadSiokitFileErrorMessage = "",
                HeaderText = Strings.GetString((Strings.StringIndex) 735),
                HintText = Strings.GetString((Strings.StringIndex) 455),
                IsInvalidFileError = false // By default show no error messages
            };
            viewModel.BrowseForIokit = new RelayCommand(x =>
                SelectIokit(viewModel));
            // The project name is read directly from the controller's text box at each check, not
            // from the view model.
            viewModel.UploadIokit = new RelayCommand(
                x => !string.IsNullOrEmpty(viewModel.IokitPath) && !string.IsNullOrEmpty(_controller.Panel.txxProjectName.Text),
                x => GoToNext(viewModel));
            viewModel.ClearIokitSaved = new RelayCommand(
                x => !string.IsNullOrEmpty(viewModel.IokitPath),
                x => GetRidOfSavedIokit(viewModel));
            return viewModel;
        }

        private void SelectIokit(UploadSelectSiokitViewModel viewModel)
        {
            var fileFilter = new System.Collections.Generic.List<string>();
            fileFilter.Add("siokit");
            // A null or empty result, such as a cancelled dialog, leaves the view model unchanged.
            var files = UtilityHelper.OpenFileDialog(false, fileFilter, "*");
            if (files != null && files.Length != 0)
            {
                viewModel.IokitPath = files[0];
                viewModel.IokitName = Path.GetFileName(viewModel.IokitPath);
                // Any earlier error is cleared before the new file is checked.
                viewModel.IsInvalidFileError = false; //By default don't show no error messages
                // ToLower makes the check case insensitive. For example, "Data.SIOKIT" gives
                // ".siokit" and passes, while "data.zip" sets the error and shows "data.zip" as
                // the invalid name.
                if (Path.GetExtension(files[0]).ToLower() != ".siokit")
                {
                    viewModel.IsInvalidFileError = true;
                    viewModel.UploadSiokitFileErrorMessage = Strings.GetString((Strings.StringIndex) 738);
                    viewModel.UploadInvalidFileName = Path.GetFileName(files[0]);
                }

            }
        }

        private void GetRidOfSavedIokit(UploadSelectSiokitViewModel viewModel)
        {
            // Emptying the path also disables both the upload and clear commands, since each
            // requires a non-empty path.
            viewModel.IsInvalidFileError = false; //By default don't show no error messages
            viewModel.IokitName = "";
            viewModel.IokitPath = "";
            viewModel.UploadInvalidFileName = "";
            viewModel.UploadSiokitFileErrorMessage = "";
        }

        private void GoToNext(UploadSelectSiokitViewModel viewModel)
        {
            // The upload is started before the controller moves on; GoNext is passed false.
            AppRunner.StartUpload(viewModel.IokitPath, _controller.Panel.txxProjectName.Text);
            _controller.GoNext(false);

        }
    }
}
