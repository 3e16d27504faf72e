/*
 * Builds the option screen for the WelleVex collector. Each GetViewModel call makes a new view
 * model with localized capture labels and preselects UploadNow. The second, upload-later option is
 * shown only when a feature toggle is on. Otherwise it is set to Hidden, which in WPF keeps its
 * layout space. Back and Cancel both reset the collector process as cancelled. Next tells the
 * controller whether the choice differs from UploadNow, reading the view model stored by the
 * latest GetViewModel call, so that call must come first.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.Data_Protection.WelleVex;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.Enums;
using System.Windows;

namespace SeltaRio.Services.Collectors.Common
{
    public class WelleVexOptionsSelectionService : IService<OptionSelectionViewModel>
    {
        private readonly WelleVexOptionsSelectionController _controller;

        private OptionSelectionViewModel _viewModel;

        public WelleVexOptionsSelectionService(WelleVexOptionsSelectionController controller)
        {
            _controller = controller;
        }

        public OptionSelectionViewModel GetViewModel()
        {
            // The field is replaced on every call, and GoNext always reads the most recent
            // instance.
            _viewModel = new OptionSelectionViewModel
            {
                Title = Strings.GetString(Strings.StringIndex.PDT931_WELLEVEX_TITLE),
                HeaderText = Strings.GetString(Strings.StringIndex.PDT201_SELECT_COLLECTION_OPTION_LABEL),
                HintText = Strings.GetString(Strings.StringIndex.PDT202_FEATURE_TOGGLE_DESCRIPTION),
                BackButtonText = Strings.GetString(Strings.StringIndex.PDT702_BACK_BUTTON_TEXT_LABEL),
                NextButtonText = Strings.GetString(Strings.StringIndex.PDT704_NEXT_BUTTON_TEXT_LABEL),
                OptionOneLabel = Strings.GetString(Strings.StringIndex.PDT523_CAPTURE_AND_UPLOAD_LABEL),
                OptionOneNotes = Strings.GetString(Strings.StringIndex.PDT524_CAPTURE_AND_UPLOAD_NOTES),
                OptionTwoLabel = Strings.GetString(Strings.StringIndex.PDT525_CAPTURE_TO_UPLOAD_LATER_LABEL),
                OptionTwoNotes = Strings.GetString(Strings.StringIndex.PDT526_CAPTURE_TO_UPLOAD_LATER_NOTES),
                IsOptionTwoVisible = AppRunner.IsFeatureToggleEnabled("06-20_LO-19550_WELLEVEX_ASUPS_COLLECTION_OPTIONS") ? Visibility.Visible : Visibility.Hidden,
                RunOption = new Models.ViewModels.Collectors.Shared.NotifyObject<CollectorRunOutputOptions>
                {
                    Value = CollectorRunOutputOptions.UploadNow
                }
            };

            // Back does not navigate to an earlier screen. It gets its own command with the same
            // reset-and-cancel effect as Cancel.
            _viewModel.BackButtonAction = GetCancelCommand();
            _viewModel.NextButtonAction = new RelayCommand(x => GoNext());
            _viewModel.CancelButtonAction = GetCancelCommand();

            return _viewModel;
        }

        /// <summary>
        /// This is static because it uses no instance state, and each call returns a new command
        /// object.
        /// </summary>
        private static RelayCommand GetCancelCommand() =>
            new RelayCommand(_ =>
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, isCancelled: true, known: true)
            );

        private void GoNext()
        {
            // The flag is true for any choice other than UploadNow, such as the upload-later
            // option.
            _controller.GoNext(_viewModel.RunOption.Value != CollectorRunOutputOptions.UploadNow, _controller);
        }
    }
}
