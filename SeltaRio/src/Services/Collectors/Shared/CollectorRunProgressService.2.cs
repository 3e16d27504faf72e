using DotNetPLog;

using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    /// <summary>
    /// Drives the progress screen for upload or package runs: the bar value, the status header, and
    /// pause and resume.
    /// </summary>
    public class CollectorRunProgressService : BaseModalService
    {
        #region Fields

        private CollectorRunProgressController _controller;

        private CollectorRunProgressViewModel _viewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for CollectorRunProgressService. Initializes local fields, and GUI logic.
        /// </summary>
        /// <param name="controller">Instance of progress controller, provides logic for navigation</param>
        public CollectorRunProgressService(CollectorRunProgressController controller)
        {
            _controller = controller;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Gets Upload Now selected values for CollectorRunProgressViewModel and returns an instance of it.
        /// </summary>
        /// <returns>A CollectorRunProgressViewModel</returns>
        public CollectorRunProgressViewModel GetUploadNowViewModel()
        {
            // Upload and package screens share the base view model. Only an upload starts with the
            // uploading header and counts as a live run.
            CollectorRunProgressViewModel viewModel = GetViewModel();
            viewModel.ProgressBarHeader = Strings.GetString(StringIndex.PROGRESS_BAR_UPLOADING);
            viewModel.IsLiveRun = true;
            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Gets Package selected values for CollectorRunProgressViewModel and returns an instance of it.
        /// </summary>
        /// <returns>A CollectorRunProgressViewModel</returns>
        public CollectorRunProgressViewModel GetPackageViewModel()
        {
            CollectorRunProgressViewModel viewModel = GetViewModel();
            viewModel.IsLiveRun = false;
            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Updates the progress bar
        /// </summary>
        /// <param name="updateValue">Update progress</param>
        public void UpdateProgressBar(double updateValue)
        {
            // Progress and status updates that arrive before any view model is built are ignored
            // rather than throwing.
            if (_viewModel != null)
            {
                _viewModel.ProgressBarProgress = updateValue;
            }
        }

        public void UpdateProgressBarStatus(ProgressStatus status)
        {
            if (_viewModel != null)
            {
                // Repeated reports of the same status are ignored, so the header only changes when
                // the status changes.
                if (status != _viewModel.Status)
                {
                    // While the user has paused, a Running report is dropped. A late Running from
                    // the worker therefore cannot overwrite the paused header or status, but
                    // Pause, Error and the other states still get through.
                    if (status != ProgressStatus.Running || !_viewModel.IsPaused)
                    {
                        switch (status)
                        {
                            case ProgressStatus.Running:
                                // Inventory mode keeps its existing header when the run starts.
                                if (AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode)
                                {
                                    _viewModel.ProgressBarHeader = GetRunningHeader();
                                }
                                break;
                            case ProgressStatus.Pause:
                                _viewModel.ProgressBarHeader = Strings.GetString(StringIndex.PROGRESS_BAR_PAUSE);
                                break;
                            case ProgressStatus.Reconnecting:
                                _viewModel.ProgressBarHeader = Strings.GetString(StringIndex.PROGRESS_BAR_RESTORE);
                                break;
                            case ProgressStatus.Error:
                                _viewModel.ProgressBarHeader = IsUploading() ? Strings.GetString(StringIndex.PROGRESS_BAR_UPLOAD_ERROR) : Strings.GetString(StringIndex.ERROR);
                                break;
                            case ProgressStatus.PreparingUpload:
                                _viewModel.ProgressBarHeader = Strings.GetString(StringIndex.PROGRESS_BAR_PREPARING_UPLOAD);
                                break;
                        }
                        // The status is stored even for values the switch does not handle, so the
                        // next identical report is suppressed.
                        _viewModel.Status = status;
                    }
                }
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Gets selected module filter for the progress bar header running label
        /// </summary>
        /// <returns>An active header string </returns>
        private static string GetRunningHeader()
        {
            switch (AppRunner.Settings.OutputOption)
            {
                case CollectorRunOutputOptions.CreatePackage:
                case CollectorRunOutputOptions.Backup:
                    return Strings.GetString(StringIndex.PROGRESS_BAR_PACKAGE_EXPORT);
                default:
                    return Strings.GetString(StringIndex.PROGRESS_BAR_UPLOADING);
            }
        }

        /// <summary>
        /// Is the current runner uploading results to the cloud
        /// </summary>
        private static bool IsUploading()
        {
            // Every output option other than package and backup counts as uploading, inventory
            // mode included.
            return AppRunner.Settings.OutputOption != CollectorRunOutputOptions.CreatePackage && AppRunner.Settings.OutputOption != CollectorRunOutputOptions.Backup;
        }

        /// <summary>
        /// Instantiates GUI values and containers, and returns an instance
        /// of CollectorRunProgressViewModel.
        /// </summary>
        /// <returns> View model </returns>
        private CollectorRunProgressViewModel GetViewModel()
        {
            CollectorRunProgressViewModel viewModel = new CollectorRunProgressViewModel()
            {
                ProgressBarProgress = 0,
                PauseButtonText = Strings.GetString(StringIndex.PROGRESS_BAR_PAUSE_BUTTON),
                CancelButtonText = Strings.GetString(StringIndex.CANCEL_BUTTON),
                IsPaused = false
            };

            viewModel.PauseButtonAction = new RelayCommand((x) => PauseUpload(viewModel));
            viewModel.CancelButtonAction = new RelayCommand((x) => AppRunner.CancelCollector());

            return viewModel;
        }

        /// <summary>
        /// Pause the current upload/compress being executed by the AppRunner.
        /// </summary>
        /// <param name="viewModel">The current viewmodel, used to change label and image.</param>
        private void PauseUpload(CollectorRunProgressViewModel viewModel)
        {
            // Pausing is refused once progress reaches 100. Resuming is still allowed, so a paused
            // run can never get stuck at 100.
            if (viewModel.ProgressBarProgress < 100 || viewModel.IsPaused)
            {
                if (viewModel.IsPaused)
                {
                    viewModel.IsPaused = !viewModel.IsPaused;
                    AppRunner.ResumeUploader();
                }
                else
                {
                    viewModel.IsPaused = !viewModel.IsPaused;
                    AppRunner.PauseUploader();
                }
                // The button label follows the new state. It shows Resume while paused and Pause
                // otherwise.
                viewModel.PauseButtonText = viewModel.IsPaused ? Strings.GetString(StringIndex.PROGRESS_BAR_RESUME_BUTTON) : Strings.GetString(StringIndex.PROGRESS_BAR_PAUSE_BUTTON);
            }
        }
        #endregion

        #endregion
    }
}
