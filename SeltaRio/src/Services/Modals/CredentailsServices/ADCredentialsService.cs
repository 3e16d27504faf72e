/*
 * Builds the view model for a modal that asks for Active Directory credentials and turns the input
 * into a CredentialsResponseModel after the modal closes. GetViewModel stores the view model in
 * _viewModel, which GetCredentialsResponseModel reads later, so GetViewModel must be called first.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.CredentialsControllers;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.CredentialsViewModels;
using System.Security.Principal;

namespace SeltaRio.Services.Modals.CredentailsServices
{
    public class ADCredentialsService : CredentialsServiceBase<ADCredentialsController, ADCredentialsViewModel>
    {
        public ADCredentialsService(ADCredentialsController controller) : base(controller)
        {

        }

        public ADCredentialsViewModel GetViewModel(string userName, bool passwordIsCached)
        {
            var viewModel = new ADCredentialsViewModel
            {
                Title = Strings.GetString(Strings.StringIndex.ADCONNECTIONTITLE),
                Notes = Strings.GetString(Strings.StringIndex.ADCONNECTIONNOTES),
                UserName = new StringField
                {
                    Label = Strings.GetString(Strings.StringIndex.USERNAME),
                    Value = !string.IsNullOrEmpty(userName) ? userName : GetUsernameWithDomain()
                },
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.PASSWORD),
                    Value = null
                },
                PasswordIsCached = passwordIsCached
            };

            // OK needs a non-empty user name and either a cached password or a typed password of
            // length above zero. For example, a cached password with an empty box still allows OK.
            viewModel.OK = new RelayCommand(x => !string.IsNullOrEmpty(viewModel.UserName.Value) && (viewModel.PasswordIsCached || viewModel.Password != null && viewModel.Password.Value != null && viewModel.Password.Value.Length > 0), x => ReturnModal(viewModel));
            // Cancel closes the modal with Cancelled set to true.
            viewModel.Cancel = new RelayCommand(x => ReturnModal(viewModel, true));

            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// When the password is cached, Password is null, so the typed field is not read.
        /// </summary>
        public override CredentialsResponseModel GetCredentialsResponseModel()
        {
            return new CredentialsResponseModel()
            {
                Cancel = _viewModel.Cancelled,
                UserName = _viewModel.UserName.Value,
                Password = !_viewModel.PasswordIsCached ? _viewModel.Password.Value : null
            };
        }

        private string GetUsernameWithDomain()
        {
            return WindowsIdentity.GetCurrent().Name;
        }

        /// <summary>
        /// Cancelled is set before closing, so GetCredentialsResponseModel sees the final value.
        /// </summary>
        private void ReturnModal(ADCredentialsViewModel viewModel, bool cancelled = false)
        {
            viewModel.Cancelled = cancelled;
            _controller.CloseModal();
        }
    }
}
