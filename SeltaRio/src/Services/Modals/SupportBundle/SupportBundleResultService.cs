/*
 * Builds the view model for the modal shown after a support bundle run. GetViewModel picks one of
 * three preset layouts from the result status, then adds the parts they all share: a support-site
 * button, the bundle file path and a close button. Messages embed mailto anchor markup built from
 * the configured support email address.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.SupportBundle;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Modals.SupportBundle;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Classes;

namespace SeltaRio.Services.Modals.SupportBundle
{
    [ExcludeFromCodeCoverage]
    public class SupportBundleResultService : BaseModalService<SupportBundleResultController, SupportBundleResultViewModel>
    {
        public SupportBundleResultService(SupportBundleResultController controller)
        {
            _controller = controller;
            _viewModel = new SupportBundleResultViewModel();
        }

        public SupportBundleResultViewModel GetViewModel(SupportBundleResultModel bundleModel)
        {
            // Any status other than these three keeps the view model created in the constructor,
            // and the shared settings below are then applied to it.
            switch (bundleModel.Status)
            {
                case SupportBundleStatus.FailEmail:
                    _viewModel = GetEmailFailVm();
                    break;
                case SupportBundleStatus.SuccessNoEmail:
                    _viewModel = GetSuccessNoEmailVm();
                    break;
                case SupportBundleStatus.FailBundleCreate:
                    _viewModel = GetFailBundleCreateVm(bundleModel);
                    break;
            }

            _viewModel.OpenSupportSiteButton.Text = "Open Support Site";
            _viewModel.OpenSupportSiteButton.SetCommand(x =>
            {
                // Unregistered users are sent to the PE support site setting; everyone else goes
                // to the standard one.
                Process.Start(MetaFileHelper.IsUnregisteredUser ? AppSettings.SupportSiteUrlPe : AppSettings.SupportSiteUrl);
            });
            // The path is set for every status, even though the create-failure layout blanks the
            // label text above it.
            _viewModel.SupportBundlePath = bundleModel.FilePath;
            _viewModel.CloseButton.Text = "Close";
            _viewModel.CloseButton.SetCommand(x => _controller.CloseModal());
            return _viewModel;
        }

        /// <summary>
        /// The bundle exists in this case, so the path label is shown and the user is asked to
        /// attach the ZIP manually.
        /// </summary>
        private SupportBundleResultViewModel GetEmailFailVm()
        {
            var sbViewModel = new SupportBundleResultViewModel();
            var supportEmail = AppSettings.SupportEmail;
            sbViewModel.IsSuccess = false;
            sbViewModel.ShowSupportSiteButton = true;
            sbViewModel.Title = "Error opening email client";
            sbViewModel.SupportBundlePathText = "Your support bundle can be found here:";
            sbViewModel.FinalMessageOne = $"The collector failed to automatically open an email and attach the ZIP. Please send an email with the support bundle ZIP as an attachment to <a href='mailto:{supportEmail}'>{supportEmail}</a>.";
            return sbViewModel;
        }

        private SupportBundleResultViewModel GetSuccessNoEmailVm()
        {
            var supportEmail = AppSettings.SupportEmail;
            var sbViewModel = new SupportBundleResultViewModel();
            sbViewModel.IsSuccess = true;
            // A successful bundle without email hides the support-site button; both failure
            // layouts show it.
            sbViewModel.ShowSupportSiteButton = false;
            sbViewModel.Title = "Support Bundle created";
            sbViewModel.SupportBundlePathText = "Your support bundle can be found here:";
            sbViewModel.FinalMessageOne = $"Please email this zip as an attachment to <a href='mailto:{supportEmail}'>{supportEmail}</a>.";
            return sbViewModel;
        }

        private SupportBundleResultViewModel GetFailBundleCreateVm(SupportBundleResultModel bundleModel)
        {
            var supportEmail = AppSettings.SupportEmail;
            var sbViewModel = new SupportBundleResultViewModel();
            sbViewModel.IsSuccess = false;
            sbViewModel.ShowSupportSiteButton = true;
            sbViewModel.Title = "Error creating Support Bundle";
            sbViewModel.SupportBundlePathText = "";
            // Falls back to a generic message when ErrorMessage is null, empty or whitespace only.
            // For example, a message of "   " yields the generic text.
            sbViewModel.FinalMessageOne = !string.IsNullOrWhiteSpace(bundleModel.ErrorMessage) ? bundleModel.ErrorMessage : "There was an unexpected error creating the support bundle.";
            sbViewModel.FinalMessageTwo = $"Please contact <a href='mailto:{supportEmail}'>{supportEmail}</a> for immediate assistance.";
            return sbViewModel;
        }
    }
}
