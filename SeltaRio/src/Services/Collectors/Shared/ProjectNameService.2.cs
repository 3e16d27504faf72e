/*
 * Builds the project-name step and, when Next is pressed, checks the stored file paths before
 * recording the name and queuing the run. Next is enabled only while the panel's project name text
 * box is non-empty. GoNext calls CheckSelectedFilePathExists, which scans the "FilePath" list held
 * in the data context, and stops with an error dialog if any listed file is missing. Otherwise it
 * turns performance collection off for Hitachi, saves the project name, adds targets and loads the
 * progress view model. It then navigates on, passing the performance flag.
 */
using System.Collections.Generic;
using System.Windows;

using DotNetPLog;

using SeltaRio.Controllers.Collectors.SyvoVel;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Shared;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    /// <summary>
    /// Step that collects the project name, checks any chosen valdafen files, and queues targets
    /// before moving to the progress screen.
    /// </summary>
    public class ProjectNameService : BaseModalService
    {
        #region Fields

        private ProjectNameController _controller;
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for ProjectNameService. Initializes local fields, and GUI logic.
        /// </summary>
        /// <param name="controller">Instance of ProjectNameController, provides logic for navigation</param>
        public ProjectNameService(ProjectNameController controller)
        {
            _controller = controller;
        }
        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Gets Project Name Controller view model and initializes it
        /// </summary>
        /// <returns>A ProjectNameViewModel</returns>
        public ProjectNameViewModel GetViewModel()
        {
            ProjectNameViewModel viewModel = new ProjectNameViewModel()
            {
                HeaderText = Strings.GetString(StringIndex.PROJECT_NAME_HEADER),
                HintText = Strings.GetString(StringIndex.PROJECT_NAME_HINT),
                BackButtonText = Strings.GetString(StringIndex.BACK_BUTTON),
                NextButtonText = Strings.GetString(StringIndex.NEXT_BUTTON)
            };

            viewModel.BackButtonAction = new RelayCommand((x) => _controller.GoBack());
            // The condition reads the text box directly, so the button turns on as soon as any
            // character is typed.
            viewModel.NextButtonAction = new RelayCommand((x) => !string.IsNullOrEmpty(_controller.Panel.txxProjectName.Text),
                (x) => GoNext());

            return viewModel;
        }
        #endregion
        #region Private

        /// <summary>
        /// GoNext for project name controller
        /// </summary>
        private void GoNext()
        {
            // A true result means a listed file is missing. Nothing in the settings is changed
            // before this return, so the user can fix the files and press Next again.
            if (CheckSelectedFilePathExists())
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.VALDAFEN_FILE_NOT_FOUND_TITLE),
                    Strings.GetString(StringIndex.VALDAFEN_FILE_NOT_FOUND_ERROR), false);
                return;
            }

            if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
            {
                // This is set before GoNext at the end, so Hitachi runs always navigate with a
                // false performance flag.
                AppRunner.Settings.WithPerformanceCollection = false;
            }

            AppRunner.Settings.ProjectName = _controller.Panel.txxProjectName.Text;

            // Targets are added with UploadNow, while the progress screen on the next line is
            // loaded for the output option already held in settings.
            AppRunner.AddTargets(CollectorRunOutputOptions.UploadNow);
            AppRunner.Settings.CollectorRunProgressController.LoadViewModel(AppRunner.Settings.OutputOption);
            _controller.GoNext(AppRunner.Settings.WithPerformanceCollection);
        }

        /// <summary>
        /// Check if a selected valdafen file is missing
        /// </summary>
        private bool CheckSelectedFilePathExists()
        {
            // A missing key or an empty list makes the method return false, so the step goes on
            // without any file check.
            List<string> valdafenPathList = DataContexHelper.GetFromDataContextList<string>("FilePath");

            if (valdafenPathList is not null && valdafenPathList.Count > 0)
            {
                foreach (string valdafenPath in valdafenPathList)
                {
                    // Empty or null entries are skipped. For example, the list ["",
                    // "C:\data\a.csv"] returns true only if a.csv does not exist; the scan stops
                    // at the first missing file.
                    if (!string.IsNullOrEmpty(valdafenPath) && !System.IO.File.Exists(valdafenPath))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #endregion
    }
}
