/*
 * Drives the progress screen shown while the collector runs, for both upload runs and package
 * runs. One of the two Get methods builds a view model and keeps it in _viewModel.
 * UpdateProgressBar and UpdateProgressBarStatus then update that instance and do nothing until one
 * exists. Status headers depend on the run's output option in the shared settings. The Pause
 * button switches between pausing and resuming the uploader and changes its own label to match.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Collectors.Shared
{
    public class CollectorRunProgressService : BaseModalService
    {
        private CollectorRunProgressController _controller;
        private CollectorRunProgressViewModel _viewModel;

        public CollectorRunProgressService(CollectorRunProgressController controller)
        {
            _controller = controller;
        }

        public CollectorRunProgressViewModel GetUploadNowViewModel()
        {
            CollectorRunProgressViewModel viewModel = GetViewModel();
            // Upload runs start with the preparing-data header, while package runs leave the
            // header unset until a status arrives.
            viewModel.ProgressBarHeader = Strings.GetString(Strings.StringIndex.ProgressBarHeader_PreparingData);
            viewModel.IsLiveRun = true;
            _viewModel = viewModel;
            return viewModel;
        }

        public CollectorRunProgressViewModel GetPackageViewModel()
        {
            CollectorRunProgressViewModel viewModel = GetViewModel();
            viewModel.IsLiveRun = false;
            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Stores the value as given, with no clamping. PauseUpload treats 100 as complete.
        /// </summary>
        public void UpdateProgressBar(double updateValue)
        {
            if (_viewModel != null)
            {
                _viewModel.ProgressBarProgress = updateValue;
            }
        }

        public void UpdateProgressBarStatus(ProgressStatus status)
        {
            // A status equal to the current one is ignored, so headers are rewritten only when the
            // status changes.
            if (_viewModel != null && status != _viewModel.Status)
            {
                // && binds tighter than ||. When the run is not paused every status applies, and
                // when it is paused every status except Running applies. So a Running report
                // during a pause is dropped, and the Paused header stays until some other status
                // arrives.
                if (status != ProgressStatus.Running && _viewModel.IsPaused || !_viewModel.IsPaused)
                {
                    switch (status)
                    {
                        case ProgressStatus.Running:
                            // In inventory mode the header is left as it was, but Status is still
                            // updated below.
                            if (AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode)
                                _viewModel.ProgressBarHeader = GetRunningHeader();
                            break;
                        case ProgressStatus.Pause:
                            _viewModel.ProgressBarHeader = Strings.GetString(Strings.StringIndex.ProgressBarHeader_Paused);
                            break;
                        case ProgressStatus.Reconnecting:
                            _viewModel.ProgressBarHeader = Strings.GetString(Strings.StringIndex.ProgressBarHeader_Reconnecting);
                            break;
                        case ProgressStatus.Error:
                            // An error shows the attempting-to-reconnect header for any run other
                            // than package or backup. Package and backup runs show Failed.
                            _viewModel.ProgressBarHeader = IsUploading() ? Strings.GetString(Strings.StringIndex.ProgressBarHeader_AttemptingToReconnect) : Strings.GetString(Strings.StringIndex.ProgressBarHeader_Failed);
                            break;
                        case ProgressStatus.PreparingUpload:
                            _viewModel.ProgressBarHeader = Strings.GetString(Strings.StringIndex.ProgressBarHeader_PreparingUpload);
                            break;
                    }
                    _viewModel.Status = status;
                }
            }
        }

        private static string GetRunningHeader()
        {
            var outputOption = AppRunner.Settings.OutputOption;
            if (outputOption == CollectorRunOutputOptions.CreatePackage || outputOption == CollectorRunOutputOptions.Backup)
                return Strings.GetString(Strings.StringIndex.ProgressBarHeader_CreatingPackage);
            else
                return Strings.GetString(Strings.StringIndex.ProgressBarHeader_PreparingData);
        }

        private static bool IsUploading()
        {
            // True for every output option except CreatePackage and Backup, so InventoryMode and
            // None also count as uploading here.
            return AppRunner.Settings.OutputOption != CollectorRunOutputOptions.CreatePackage && AppRunner.Settings.OutputOption != CollectorRunOutputOptions.Backup;
        }

        private CollectorRunProgressViewModel GetViewModel()
        {
            CollectorRunProgressViewModel viewModel = new CollectorRunProgressViewModel
            {
                ProgressBarProgress = 0,
                PauseButtonText = Strings.GetString(Strings.StringIndex.ButtonText_Pause),
                CancelButtonText = Strings.GetString(Strings.StringIndex.ButtonCancel),
                IsPaused = false,
            };
            viewModel.PauseButtonAction = new RelayCommand(x => PauseUpload(viewModel));
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.CancelCollector());
            return viewModel;
        }

        private void PauseUpload(CollectorRunProgressViewModel viewModel)
        {
            // Pausing is refused once progress reaches 100, but resuming stays available at any
            // progress. For example, at 100 and not paused a click does nothing, while at 100 and
            // paused it resumes.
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
                viewModel.PauseButtonText = viewModel.IsPaused ? Strings.GetString(Strings.StringIndex.ButtonText_Resume) : Strings.GetString(Strings.StringIndex.ButtonText_Pause);
            }
        }
    }
}
