/*
 * Runs a two-step Linux login modal. The first step collects a user name and password. GoNext then
 * either closes the modal for root or reveals a second step, flagged by ShowSuperUserPrompt, that
 * takes either a sudo password or a separate superuser name and password. Quit marks the view
 * model cancelled and closes it. After the modal closes, GetCredentialsResponseModel reads the
 * stored view model and picks the sudo or superuser fields depending on which second-step inputs
 * were filled.
 */
using System;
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
    public class LinuxCredentialsService : CredentialsServiceBase<LinuxCredentialsController, LinuxCredentialsViewModel>
    {
                public LinuxCredentialsService(LinuxCredentialsController controller) : base(controller)
        {
            
        }


        public LinuxCredentialsViewModel GetViewModel(string userName, bool passwordIsCached, string serverName)
        {
            // All three secure fields start as empty SecureString instances rather than null, and
            // the Length checks in NextButtonAction and GetCredentialsResponseModel depend on
            // that.
            var viewModel = new LinuxCredentialsViewModel()
            {
                TitleText = Strings.GetString(Strings.StringIndex.LINUXCREDENTIALSPROMPTTITLE),
                InstructionText = Strings.GetString(Strings.StringIndex.LINUXCREDENTIALSPROMPTMESSAGE),
                UsernameTextBoxLabel = Strings.GetString(Strings.StringIndex.LINUXUSERNAMELABEL),
                SudoInstructionsParagraph = Strings.GetString(Strings.StringIndex.SUDOROOTCREDENTIALSPROMPTMESSAGE),

                SuperUsernameTextBoxLabel = Strings.GetString(Strings.StringIndex.SUPERUSERUSERNAME),
                SudoPasswordToolTip = Strings.GetString(Strings.StringIndex.SUDOTOOLTIP),
                SuperUserUsernameToolTip = Strings.GetString(Strings.StringIndex.SUDOTOOLTIP),

                NextButtonText = Strings.GetString(Strings.StringIndex.NEXT),


                ServerName = serverName,

                ShowSuperUserPrompt = false,
                SudoEnabled = true,
                SuperUserEnabled = true,
                PasswordIsCached = passwordIsCached,

                UsernameText = !string.IsNullOrEmpty(userName) ? userName : string.Empty,
                SuperUserUsernameText = string.Empty,

                UsernamePassword = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.LINUXPASSWORDLABEL),
                    Value = new SecureString()
                },

                SudoPassword = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.ARRAYSUDOPASSWORDLABEL),
                    Value = new SecureString()
                },

                SuperUserPassword = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.SUPERUSERPASSWORD),
                    Value = new SecureString()
                }
            };

            // On the first step, Next needs a user name and password. On the second step, it also
            // needs the superuser name and password to be both filled or both empty; a superuser
            // name with no password, for example, keeps Next disabled. The sudo password is not
            // part of this check.
            viewModel.NextButtonAction = new RelayCommand((x) => (!_viewModel.ShowSuperUserPrompt && _viewModel.UsernameText.Length > 0 && _viewModel.UsernamePassword.Value.Length > 0)
                                                              || (
                                                                    _viewModel.ShowSuperUserPrompt 
                                                                    && _viewModel.UsernameText.Length > 0 
                                                                    && _viewModel.UsernamePassword.Value.Length > 0 
                                                                    && (
                                                                        (_viewModel.SuperUserUsernameText.Length > 0 && _viewModel.SuperUserPassword.Value.Length > 0) 
                                                                        || (_viewModel.SuperUserUsernameText.Length == 0 && _viewModel.SuperUserPassword.Value.Length == 0)
                                                                       )
                                                                  ), (x) => GoNext());
            
            viewModel.QuitButtonAction = new RelayCommand((x) => Quit());

            _viewModel = viewModel;
            return viewModel;
        }

        public override CredentialsResponseModel GetCredentialsResponseModel()
        {
            // The user name and password are copied whether or not the user cancelled;
            // cancellation is reported only through the flag.
            var model = new CredentialsResponseModel()
            {
                Cancel = _viewModel.IsCancelled,
                UserName = _viewModel.UsernameText,
                Password = _viewModel.UsernamePassword.Value
            };

            if (_viewModel.ShowSuperUserPrompt)
            {
                // With both superuser inputs empty the sudo branch is taken. Otherwise
                // NextButtonAction has already required both inputs to be filled, so they are
                // passed on as the su name and password.
                if (_viewModel.SuperUserUsernameText.Length == 0 && _viewModel.SuperUserPassword.Value.Length == 0)
                {
                    // Sudo scenario
                    model.SudoPassword = _viewModel.SudoPassword.Value.Length == 0 ? null : _viewModel.SudoPassword.Value;
                }
                else
                {
                    // SU scenario
                    model.suUsername = _viewModel.SuperUserUsernameText;
                    model.suPassword = _viewModel.SuperUserPassword.Value;
                }
            }

            return model;
        }

        private void GoNext()
        {
            // On the second step, Next only closes the modal.
            if (_viewModel.ShowSuperUserPrompt)
            {
                _controller.CloseModal();
            }
            else
            {
                // For root the modal is closed here, but the flag below is still set.
                // GetCredentialsResponseModel therefore takes the sudo branch with an empty sudo
                // password and returns SudoPassword as null.
                if (_viewModel.UsernameText.ToLowerInvariant() == "root")
                {
                    _controller.CloseModal();
                }

                // Setting this flag switches the view to the second step and changes which rule
                // NextButtonAction applies.
                _viewModel.ShowSuperUserPrompt = true;

            }
        }

        private void Quit()
        {
            _viewModel.IsCancelled = true;
            _controller.CloseModal();
        }
    }
}
