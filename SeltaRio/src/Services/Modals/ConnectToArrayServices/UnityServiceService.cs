/*
 * Drives a password prompt modal. GetViewModel builds the view model with localized texts and no
 * password, and routes both buttons to Continue, which records whether the user cancelled and then
 * closes the modal. The caller reads the outcome through GetCredentialsResponseModel, which reads
 * the stored _viewModel, so GetViewModel must have run first.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectToArrayControllers;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.ConnectToArrayViewModels;
using SeltaRio.Utility.Enums;
using DotNetPLog;

namespace SeltaRio.Services.Modals.ConnectToArrayServices
{
    public class UnityServiceService : CredentialsServiceBase<UnityServiceController, UnityServiceViewModel>
    {
        public UnityServiceService(UnityServiceController controller) : base(controller)
        {

        }

        public UnityServiceViewModel GetViewModel()
        {
            var viewModel = new UnityServiceViewModel()
            {
                ContinueButtonText = Strings.GetString(Strings.StringIndex.CONTINUE),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL),
                HeaderText = Strings.GetString(Strings.StringIndex.UNITYPASSWORDMESSAGE),
                Password = null
            };

            viewModel.ContinueButtonAction = new RelayCommand((x) => Continue(false));
            // Cancel reuses Continue with true instead of a separate handler; the modal closes
            // either way and only IsCancelled differs.
            viewModel.CancelButtonAction = new RelayCommand((x) => Continue(true));


            _viewModel = viewModel;
            return viewModel;
        }

        public override CredentialsResponseModel GetCredentialsResponseModel()
        {
            // No user name is set here; only the cancel flag and the typed password are copied
            // into the response.
            var model = new CredentialsResponseModel()
            {
                Cancel = _viewModel.IsCancelled,
                Password = _viewModel.Password
            };

            return model;
        }



        private void Continue(bool cancelled)
        {
            _viewModel.IsCancelled = cancelled;
            _controller.CloseModal();
        }

    }
}
