/*
 * Drives the user name and password modal for a target. GetViewModel fills a view model with
 * localized labels, puts the target's display name into the notes, prefills the user name and
 * leaves the password empty, and binds OK and Cancel to ReturnModal. ReturnModal records the
 * cancel flag and closes the modal; GetCredentialsResponseModel then turns the stored view model
 * into a response. SetPassword writes to _viewModel, so it needs GetViewModel to have run first.
 */
using System.Security;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.CredentialsControllers;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.CredentialsViewModels;
using DotNetPLog;

namespace SeltaRio.Services.Modals.CredentialsServices
{
    public class CredentialsService : CredentialsServiceBase<CredentialsController, CredentialsViewModel>
    {
        public CredentialsService(CredentialsController controller) : base(controller)
        {

        }

        public void SetPassword(SecureString password)
        {
            // A new password field with the array password label replaces the existing one,
            // instead of setting Value on it.
            _viewModel.Password = new SecureStringField()
            {
                Label = Strings.GetString(Strings.StringIndex.ARRAYPASSWORDLABEL),
                Value = password
            };
        }

        public CredentialsViewModel GetViewModel(string userName, bool passwordIsCached, string targetDisplayName)
        {
            var generalMessage = Strings.GetString(Strings.StringIndex.CREDENTIALSWINDOWMESSAGE);

            var viewModel = new CredentialsViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.CREDENTIALSWINDOWTITLE),
                Notes = string.Format(generalMessage, targetDisplayName),
                UserName = new StringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.ARRAYUSERNAMELABEL),
                    Value = !string.IsNullOrEmpty(userName) ? userName : string.Empty
                },
                Password = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.ARRAYPASSWORDLABEL),
                    Value = null
                },
                PasswordIsCached = passwordIsCached
            };

            // OK is enabled only with a non-empty user name and either a cached password or a
            // typed password of at least one character. For example, a user name with
            // PasswordIsCached false and no password typed keeps OK disabled.
            viewModel.OK = new RelayCommand((x) => !string.IsNullOrEmpty(viewModel.UserName.Value) && (viewModel.PasswordIsCached || (viewModel.Password != null && viewModel.Password.Value != null && viewModel.Password.Value.Length > 0)), (x) => ReturnModal(viewModel));
            viewModel.Cancel = new RelayCommand((x) => ReturnModal(viewModel, true));

            _viewModel = viewModel;
            return viewModel;
        }

        public override CredentialsResponseModel GetCredentialsResponseModel()
        {

            // When the password is cached, the response carries a null password instead of the
            // field value.
            return new CredentialsResponseModel()
            {
                Cancel = _viewModel.Cancelled,
                UserName = _viewModel.UserName.Value,
                Password = !_viewModel.PasswordIsCached ? _viewModel.Password.Value : null
            };
        }


        private void ReturnModal(CredentialsViewModel viewModel, bool cancelled = false)
        {
            viewModel.Cancelled = cancelled;
            _controller.CloseModal();
        }
    }
}
