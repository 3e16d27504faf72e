using System.Diagnostics;
using System.IO;

using DotNetPLog;

using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    /// <summary>
    /// Final screen for each output kind. Upload kinds can open the web portal, file kinds can open
    /// the output folder.
    /// </summary>
    public class SuccessService : BaseModalService
    {
        #region Fields

        private SuccessController _controller;

        private SuccessViewModel _viewModel;
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for SuccessService. Initializes local fields, and GUI logic.
        /// </summary>
        /// <param name="controller">Instance of success controller, provides logic for navigation</param>
        public SuccessService(SuccessController controller)
        {
            _controller = controller;
        }
        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Gets view model for upload now selection for SuccessViewModel and returns an instance of it.
        /// </summary>
        /// <returns>A SuccessViewModel</returns>
        public SuccessViewModel GetUploadNowViewModel(CollectorRunOutputOptions output)
        {
            SuccessViewModel viewModel = GetViewModel(output);
            viewModel.HeaderText = Strings.GetString(StringIndex.SUCCESS_HEADER);
            // The success text is a format string filled with the application URL.
            viewModel.ParagraphOneText = string.Format(Strings.GetString(StringIndex.SUCCESS_PARAGRAPH_1), MetaFileHelper.AppUrl);
            viewModel.GoToWebPortalButtonText = Strings.GetString(StringIndex.VIEW_IN_WEBPORTAL_BUTTON); 

            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Gets view model for package selection for SuccessViewModel and returns an instance of it.
        /// </summary>
        /// <returns>A SuccessViewModel</returns>
        public SuccessViewModel GetPackageViewModel()
        {
            SuccessViewModel viewModel = GetViewModel(CollectorRunOutputOptions.CreatePackage);
            viewModel.HeaderText = Strings.GetString(StringIndex.DOSSIER_FILE_READY);
            viewModel.ParagraphOneText = Strings.GetString(StringIndex.OFFLINE_FILES_READY);
            viewModel.FilePathAction = new RelayCommand((x) => OpenFileLocation());
            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Gets view model for backup selection for SuccessViewModel and returns an instance of it.
        /// </summary>
        /// <returns>A SuccessViewModel</returns>
        public SuccessViewModel GetBackupViewModel()
        {
            SuccessViewModel viewModel = GetViewModel(CollectorRunOutputOptions.Backup);
            viewModel.HeaderText = Strings.GetString(StringIndex.BACKUP_FILE_READY);
            viewModel.ParagraphOneText = Strings.GetString(StringIndex.BACKUP_FILES_READY);
            viewModel.FilePathAction = new RelayCommand((x) => OpenFileLocation());
            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Gets view model for inventory selection for SuccessViewModel and returns an instance of it.
        /// </summary>
        /// <returns>A SuccessViewModel</returns>
        public SuccessViewModel GetInventoryViewModel()
        {
            SuccessViewModel viewModel = GetViewModel(CollectorRunOutputOptions.InventoryMode);
            viewModel.HeaderText = Strings.GetString(StringIndex.INVENTORY_COMPLETE);
            _viewModel = viewModel;

            return viewModel;
        }
        #endregion

        #region Private

        /// <summary>
        /// Gets selected module filter for SuccessViewModel and returns an instance of it.
        /// </summary>
        /// <param name="output">Selected output option</param>
        /// <returns> A success view model </returns>
        private SuccessViewModel GetViewModel(CollectorRunOutputOptions output)
        {
            SuccessViewModel viewModel = new SuccessViewModel
            {
                QuitButtonText = Strings.GetString(StringIndex.QUIT_BUTTON),
                FilePathText = Strings.GetString(StringIndex.FILE_PATH_HEADER),
                RunType = output
            };

            // For UploadKit the main-menu button shows the help label instead of the menu label.
            // Its action still resets the collector.
            if (viewModel.RunType == CollectorRunOutputOptions.UploadKit)
            {
                viewModel.GoToMainMenuButtonText = Strings.GetString(StringIndex.HELP_BUTTON);
            }
            else
            {
                viewModel.GoToMainMenuButtonText = Strings.GetString(StringIndex.UPLOAD_COMPLETE_MENU_BUTTON);
            }

            // The web portal button is enabled only for UploadKit and UploadNow runs.
            viewModel.GoToWebPortalButtonAction = new RelayCommand((x) => viewModel.RunType == CollectorRunOutputOptions.UploadKit || viewModel.RunType == CollectorRunOutputOptions.UploadNow,
                (x) => MetaFileHelper.LaunchWebPortal());
            // The reset reads _viewModel's run type at click time, meaning the most recently built
            // view model rather than the captured one.
            viewModel.GoToMainMenuButtonAction = new RelayCommand((x) => AppRunner.ResetCollectorProcess(_viewModel.RunType));
            viewModel.QuitButtonAction = new RelayCommand((x) => AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED));

            return viewModel;
        }

        /// <summary>
        /// Opens the selected out file location
        /// </summary>
        private void OpenFileLocation()
        {
            // Opens the folder that contains FilePath, not the file itself. FilePath is not set in
            // this service and has to be filled in before the button is used.
            Process.Start("explorer.exe", Path.GetDirectoryName(_viewModel.FilePath));
        }
        #endregion

        #endregion
    }
}
