/*
 * Builds an output-option screen with upload-now and create-package choices; the second is visible
 * only when a feature toggle is on. Back and Cancel both reset the wizard instead of stepping
 * back. Next tells the controller whether anything other than upload now was chosen. The model is
 * rebuilt on each GetViewModel call and kept in _viewModel for GoNext.
 */
using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Data_Protection.WelleVex;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Common
{
    public class WelleVexOptionsSelectionService : IService<OptionSelectionViewModel>
    {
        private readonly WelleVexOptionsSelectionController _controller;

        /// <summary>
        /// GoNext reads the selected option from here, so it reflects the model from the latest
        /// GetViewModel call.
        /// </summary>
        private OptionSelectionViewModel _viewModel;
        
        public WelleVexOptionsSelectionService(WelleVexOptionsSelectionController controller)
        {
            _controller = controller;
        }

        
        public OptionSelectionViewModel GetViewModel()
        {
            // Hidden rather than Collapsed when the toggle is off, so the unseen option two still
            // takes its place in the layout.
            _viewModel = new OptionSelectionViewModel
            {
                Title = Strings.GetString(StringIndex.WelleVexOptions),
                HeaderText = Strings.GetString(StringIndex.OutputOptionsHeaderText),
                HintText = Strings.GetString(StringIndex.UploadOptionsHintText),

                BackButtonText = Strings.GetString(StringIndex.Back),
                NextButtonText = Strings.GetString(StringIndex.Next),

                OptionOneLabel = Strings.GetString(StringIndex.WelleVexUploadDataOption),
                OptionOneNotes = Strings.GetString(StringIndex.WelleVexUploadDataOptionNotes),

                OptionTwoLabel = Strings.GetString(StringIndex.WelleVexCreatePackageOption),
                OptionTwoNotes = Strings.GetString(StringIndex.WelleVexCreatePackageOptionNotes),
                
                IsOptionTwoVisible = AppRunner.IsFeatureToggleEnabled("06-20_LO-19550_WELLEVEX_ASUPS_COLLECTION_OPTIONS") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden,

                RunOption = new NotifyObject<CollectorRunOutputOptions>
                {
                    Value = CollectorRunOutputOptions.UploadNow
                }
            };

            // Back uses the same reset command as Cancel, so it leaves the flow rather than
            // returning to an earlier screen.
            _viewModel.BackButtonAction = GetCancelCommand();
            _viewModel.NextButtonAction = new RelayCommand(x => GoNext());
            _viewModel.CancelButtonAction = GetCancelCommand();

            return _viewModel;
        }

        private static RelayCommand GetCancelCommand()
        {
            return new RelayCommand(_ => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
        }

        private void GoNext()
        {
            // The flag is true when create package is chosen and false for upload now.
            _controller.GoNext(_viewModel.RunOption.Value != CollectorRunOutputOptions.UploadNow, _controller);
        }
    }
}
