/*
 * Fills the scan summary dialog's texts from the scan type and result counts in the view model
 * given to the constructor, and gives it an OK button that only closes the dialog. GetViewModel
 * changes and returns that same instance.
 */
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage] //UI HELPER
    public class RapidDiscoveryScanSummaryService : BaseModalService<RapidDiscoveryScanSummaryController,
            RapidDiscoveryScanSummaryViewModel>
    {
        public RapidDiscoveryScanSummaryService(RapidDiscoveryScanSummaryController controller,
            RapidDiscoveryScanSummaryViewModel viewModel)
        {
            _controller = controller;
            _viewModel = viewModel;
        }

        public RapidDiscoveryScanSummaryViewModel GetViewModel()
        {
            string osType = string.Empty;
            string summaryType = string.Empty;
            // Only the WMI and SSH sources are mapped to an OS name and a label; for any other
            // ScanType both stay empty and the texts are built without them.
            switch (_viewModel.ScanType)
            {
                case CredentialManagerSource.WmiButton:
                    osType = "Windows";
                    summaryType = Strings.GetString(Strings.StringIndex.ModalWmi);
                    break;
                case CredentialManagerSource.SshButton:
                    osType = "Linux";
                    summaryType = Strings.GetString(Strings.StringIndex.RapidDiscoveryScanModalViewScanTypeText_347);
                    break;
            }

            _viewModel.Title = $"{summaryType} Scan Summary";
            _viewModel.Paragraph = $"The {summaryType} scan has completed.";
            _viewModel.SuccessText = $"{osType} collection(s) completed successfully.";
            _viewModel.FailText = $"{osType} collection(s) had an error.";
            // Each section shows only when its count is above zero; for example, 3 successes and 0
            // failures show just the success section.
            _viewModel.IsSuccessSectionVisible = _viewModel.SuccessCount > 0;
            _viewModel.IsFailedSectionVisible = _viewModel.FailCount > 0;

            var okButton = new ButtonObject {Text = Strings.GetString(Strings.StringIndex.MessageOK_330)};
            okButton.SetCommand(_ =>
            {
                _controller.CloseModal();
            });
            _viewModel.OkButton = okButton;

            return _viewModel;
        }
    }
}
