/*
 * Runs the project name step: the user types a name, and Next validates the stored file
 * selections, saves the name and sets up the run. GoNext first checks that every selected file
 * still exists. It then forces configuration-only collection for Hitachi, adds upload targets and
 * loads the progress view model for the current output option. Finally it tells the controller
 * whether performance collection is on.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System.IO;

namespace SeltaRio.Services.Collectors.Shared
{
    public class ProjectNameService : BaseModalService
    {
        private ProjectNameController _controller;

        public ProjectNameService(ProjectNameController controller)
        {
            _controller = controller;
        }

        public ProjectNameViewModel GetViewModel()
        {
            ProjectNameViewModel viewModel = new ProjectNameViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.ProjectNameHeader),
                HintText = Strings.GetString(Strings.StringIndex.ProjectNameHint),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),
            };
            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            // Next is enabled once the text box holds any text, and whitespace alone counts.
            viewModel.NextButtonAction = new RelayCommand(x => !string.IsNullOrEmpty(_controller.Panel.txxProjectName.Text), x => GoNext());
            return viewModel;
        }

        private void GoNext()
        {
            //Validate if selected file path exists
            if (CheckSelectedFilePathExists())
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.ErrorTitle_File_Not_Found), Strings.GetString(Strings.StringIndex.ErrorText_Header_File_Not_Found));
                return;
            }

            if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
                AppRunner.Settings.WithPerformanceCollection = false;
            AppRunner.Settings.ProjectName = _controller.Panel.txxProjectName.Text;
            AppRunner.AddTargets(CollectorRunOutputOptions.UploadNow);
            // The progress view model is loaded with the chosen output option before navigating to
            // the next step.
            AppRunner.Settings.CollectorRunProgressController.LoadViewModel(output: AppRunner.Settings.OutputOption);
            _controller.GoNext(AppRunner.Settings.WithPerformanceCollection);
        }

        /// <summary>
        /// Returns true when a problem is found, meaning some non-empty stored path no longer
        /// exists on disk. A null list, an empty list and empty entries all give false.
        /// </summary>
        private bool CheckSelectedFilePathExists()
        {
            var filePaths = DataContexHelper.GetFromDataContextList<string>("FilePath");
            if (filePaths != null && filePaths.Count > 0)
            {
                foreach (var path in filePaths)
                {
                    if (!string.IsNullOrEmpty(path) && !File.Exists(path))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
