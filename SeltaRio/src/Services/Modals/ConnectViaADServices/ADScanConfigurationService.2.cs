/*
 * Builds the view model for the Active Directory scan settings modal and wires its Scan and Cancel
 * commands. The domain field is prefilled from the local machine's DNS host name, the server field
 * starts empty and both check boxes start unchecked. Scan passes the current field values to the
 * target manager and closes the modal, while Cancel only closes it.
 */
using DotNetPLog;
using SeltaRio.Controllers.ConnectViaADControllers;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels;
using SeltaRio.Services.Modals.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SeltaRio.Services.Modals.ConnectViaADServices
{
    public class ADScanConfigurationService : BaseModalService
    {
        private ADScanConfigurationController _controller;

        public ADScanConfigurationService(ADScanConfigurationController controller)
        {
            _controller = controller;
        }

        public ADScanConfigurationViewModel GetViewModel()
        {
            ADScanConfigurationViewModel viewModel = new ADScanConfigurationViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.ModalConnectViaADTitle),
                Notes = Strings.GetString(Strings.StringIndex.ModalScanNoteText),
                ActiveDirectoryServer = new StringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.Server),
                    Value = string.Empty
                },
                Domain = new StringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.Domain),
                    Value = GetDomain()
                },
                PromptForCredentials = new Field<bool>()
                {
                    Label = Strings.GetString(Strings.StringIndex.PromptForCredentialsMessage),
                    Value = false
                },
                ServersOnly = new Field<bool>()
                {
                    Label = Strings.GetString(Strings.StringIndex.ServersOnlyLabel),
                    Value = false
                },
                ScanButtonText = Strings.GetString(Strings.StringIndex.Scan)
            };

            // The field values are read when the command runs, not when it is built, so edits the
            // user makes in the modal are what get scanned.
            Action<object> scanAction = delegate (object x)
            {
                Scan(viewModel.Domain.Value, viewModel.ActiveDirectoryServer.Value, viewModel.PromptForCredentials.Value, viewModel.ServersOnly.Value);
            };

            viewModel.Scan = new RelayCommand(scanAction);

            Action<object> cancelAction = delegate (object x)
            {
                Cancel();
            };

            viewModel.Cancel = new RelayCommand(cancelAction);

            return viewModel;
        }

        private string GetDomain()
        {
            // Resolves the local host's name and drops its first label: "pc1.corp.local" becomes
            // "corp.local", and a host name with no dots gives an empty string.
            IEnumerable<string> lessFirstDomain = Dns.GetHostEntry("").HostName.Split('.').ToList().Skip(1);
            return string.Join(".", lessFirstDomain);
        }

        private void Scan(string domain, string activeDirectoryServer, bool promptForCredentials, bool serversOnly)
        {
            // The scan is started before the modal closes, using the caller's arguments unchanged.
            _targetManager.ScanActiveDirectory(domain, activeDirectoryServer, promptForCredentials, serversOnly);

            _controller.CloseModal();
        }

        private void Cancel()
        {
            _controller.CloseModal();
        }
    }
}
