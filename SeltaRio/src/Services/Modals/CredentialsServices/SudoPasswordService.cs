/*
 * Drives a sudo password modal. GetViewModel builds a view model with a localized title, notes and
 * an empty password field, and sends both OK and Cancel through ReturnModal, which sets the cancel
 * flag and closes the modal. GetCredentialsResponseModel then reads the stored view model and
 * always leaves the user name null.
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
    public class SudoPasswordService : CredentialsServiceBase<SudoPasswordController, SudoPasswordViewModel>
    {
        public SudoPasswordService(SudoPasswordController controller) : base(controller)
        {

        }

        public SudoPasswordViewModel GetViewModel(
            string targetDisplayName, 
            bool isSudoPasswordCached)
        {
            var viewModel = new SudoPasswordViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.SUDOPASSWORDTITLE),
                Notes = Strings.GetString(Strings.StringIndex.SUDOPASSWORDMESSAGE),
                Password = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.ARRAYPASSWORDLABEL),
                    Value = null
                },
                PasswordIsCached = isSudoPasswordCached
            };


            // OK is enabled when a password is cached or when a non-empty password has been typed.
            // With nothing cached and Password.Value still null, it stays disabled.
            viewModel.OK = new RelayCommand((x) => viewModel.PasswordIsCached || (viewModel.Password != null && viewModel.Password.Value != null && viewModel.Password.Value.Length > 0), (x) => ReturnModal(viewModel));
            viewModel.Cancel = new RelayCommand((x) => ReturnModal(viewModel, true));

            _viewModel = viewModel;
            return viewModel;
        }

        public override CredentialsResponseModel GetCredentialsResponseModel()
        {

            // A cached password yields a null Password in the response, so whatever was typed in
            // the field is dropped in that case.
            return new CredentialsResponseModel()
            {
                Cancel = _viewModel.Cancelled,
                UserName = null,
                Password = !_viewModel.PasswordIsCached ? _viewModel.Password.Value : null
            };
        }

        private void ReturnModal(SudoPasswordViewModel viewModel, bool cancelled = false)
        {
            // The flag is set before CloseModal, so it is already in place when the modal has
            // closed and the response is read.
            viewModel.Cancelled = cancelled;
            _controller.CloseModal();
        }

    }
}
