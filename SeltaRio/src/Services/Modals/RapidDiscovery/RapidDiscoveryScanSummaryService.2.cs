/*
 * Fills the scan summary modal's texts from the scan type on a view model passed to the
 * constructor, and adds an OK button that closes the modal. GetViewModel rewrites that same view
 * model on each call.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryScanSummaryService : BaseModalService<RapidDiscoveryScanSummaryController, RapidDiscoveryScanSummaryViewModel>
    {
        #region Constructor
        public RapidDiscoveryScanSummaryService(RapidDiscoveryScanSummaryController controller, RapidDiscoveryScanSummaryViewModel viewModel)
        {
            _controller = controller;
            _viewModel = viewModel;
        }
        #endregion

        public RapidDiscoveryScanSummaryViewModel GetViewModel()
        {
            // SshButton maps to Linux; every other value maps to Windows.
            var collectorType = _viewModel.ScanType == CredentialManagerSource.SshButton
                ? "Linux"
                : "Windows";

            var scanType = _viewModel.ScanType == CredentialManagerSource.SshButton
                ? Strings.GetString(Strings.StringIndex.RapidDiscoverySsh)
                : Strings.GetString(Strings.StringIndex.RapidDiscoveryWinRm);

            // For SshButton, the title is the SSH string followed by " Scan Summary" and the
            // success line reads "Linux collection(s) completed successfully."
            _viewModel.Title = scanType + " Scan Summary";
            _viewModel.Paragraph = "The " + scanType + " scan has completed.";
            _viewModel.SuccessText = collectorType + " collection(s) completed successfully.";
            _viewModel.FailText = collectorType + " collection(s) had an error.";

            var okButton = new ButtonObject()
            {
                Text = Strings.GetString(Strings.StringIndex.Ok)
            };
            okButton.SetCommand(x => _controller.CloseModal());
            _viewModel.OkButton = okButton;

            return _viewModel;
        }
    }
}
