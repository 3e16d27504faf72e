/*
 * Runs the add-array step: it collects an address, user name and password, checks the certificate
 * at that address, and starts a connection to the array. GetViewModel builds the fields and
 * commands and keeps the view model in _viewModel, which ConnectToArray and
 * GetCredentialsResponseModel later read. When the address box gains focus the current endpoint is
 * saved as a baseline. When it loses focus the certificate check runs and reports through
 * SslVerificationState, and Add Array and Next stay disabled while that state is InProgress. Add
 * Array registers this controller as the credentials and connection source, sets the target and
 * starts the connection through the current asset type.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using System;
using System.Threading.Tasks;
using Strings = DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    public class AddArrayService : CredentialsServiceBase<AddArrayController, AddArrayViewModel>
    {
        private readonly SslVerificationHandler _sslVerificationHandler;
        private const string _sslVerificationUrl = "https://{0}/api";

        public AddArrayService(AddArrayController controller) : base(controller)
        {
            _sslVerificationHandler = new SslVerificationHandler(new global::GartaTro.Collector.Common.Http.SslVerificationService(false), AppRunner.Trace);
        }

        public AddArrayViewModel GetViewModel(CollectionType type = CollectionType.Avamar)
        {
            AddArrayViewModel viewModel = new AddArrayViewModel
            {
                ParagraphOneText = Strings.GetString(Strings.StringIndex.TextEnterDetailsXtremIO),
                InputHeaderText = Strings.GetString(Strings.StringIndex.TextConnectionDetails),
                AddArrayButtonText = Strings.GetString(Strings.StringIndex.ButtonText_AddArray),
                ArrayListHeaderText = Strings.GetString(Strings.StringIndex.TextAddedArrays),
                EmptyArrayListText = Strings.GetString(Strings.StringIndex.TextNoArraysAdded),
                CancelButtonText = Strings.GetString(Strings.StringIndex.ButtonCancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),

                Address = new StringField { Label = Strings.GetString(Strings.StringIndex.InputText_Address), Value = "" },
                UserName = new StringField { Label = Strings.GetString(Strings.StringIndex.InputText_UserName), Value = "" },
                Password = new SecureStringField { Label = Strings.GetString(Strings.StringIndex.InputText_Password), Value = null },
            };

            // Add Array is enabled only when the address and user name are non-empty, the password
            // has at least one character and no certificate check is running. The execute action
            // reads the stored _viewModel, which is assigned below before the command can run.
            viewModel.AddArrayButtonAction = new RelayCommand(x => !string.IsNullOrEmpty(viewModel.Address.Value) &&
                                                                    !string.IsNullOrEmpty(viewModel.UserName.Value) &&
                                                                    viewModel.Password.Value?.Length > 0 &&
                                                                    viewModel.SslVerificationState != SslVerificationState.InProgress, sender => ConnectToArray(_viewModel.Address.Value, AppRunner.Settings.CurrentCollectionType));

            viewModel.CancelButtonAction = new RelayCommand(sender => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true); });

            // Next needs at least one array in the panel's list and is held back while a
            // certificate check is in progress.
            viewModel.NextButtonAction = new RelayCommand(x => _controller.Panel.lsbArrays.Items.Count > 0 && viewModel.SslVerificationState != SslVerificationState.InProgress, sender => _controller.GoNext());

            viewModel.ServerAddressGotFocusCommand = new RelayCommand(_ => viewModel.SaveEndpointBaseline());

            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(async () => await OnServerAddressLostFocus(viewModel));

            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Hands the typed user name and password to the credentials base class. It reads
        /// _viewModel, so GetViewModel must have run first.
        /// </summary>
        public override CredentialsResponseModel GetCredentialsResponseModel()
        {
            return new CredentialsResponseModel
            {
                UserName = _viewModel.UserName.Value,
                Password = _viewModel.Password.Value,
            };
        }

        public void ConnectToArray(string address, CollectionType type)
        {
            // The credentials source and connection provider are registered, and the target
            // address is set, before StartConnection is called.
            SingeltonBase<CredentialsHelper>.Instance.SetCurrentConnection(_controller, false);
            SingeltonBase<ConnectionHelper>.Instance.SetCurrentConnection(new ServerConnectionProvider(_controller), false);
            SingeltonBase<ConnectionHelper>.Instance.SetCurrentTarget(address);
            AppRunner.Settings.CurrentAssetType.StartConnection();
        }

        private async Task OnServerAddressLostFocus(AddArrayViewModel viewModel)
        {
            if (_sslVerificationHandler == null)
            {
                return;
            }

            // hasEndpointChanged compares the address with the baseline saved on focus. The Uri is
            // passed as a factory, so it is built from the current address only when the handler
            // calls it.
            await _sslVerificationHandler.HandleServerAddressLostFocus(
                "XTremIO",
                viewModel.Address?.Value,
                hasEndpointChanged: viewModel.HasEndpointChanged(),
                viewModel.SslVerificationState,
                state => { viewModel.SslVerificationState = state; },
                () => new Uri(string.Format(_sslVerificationUrl, viewModel.Address?.Value))
            );
        }
    }
}
