/*
 * Builds the directory scan dialog. The domain is pre-filled from the local machine's DNS host
 * name, the server is left blank and both checkboxes start off. Scan passes the four form values
 * to the target manager's ScanActiveDirectory and then closes the dialog; Cancel only closes it.
 */
using DotNetPLog;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels;
using SeltaRio.Properties;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Linq;
using System.Net;
using SeltaRio.Controllers.ConnectViaADControllers;

namespace SeltaRio.Services.Modals.ConnectViaADServices
{
    public class ADScanConfigurationService : BaseModalService
    {
        /// <summary>
        /// Used here only to close the dialog.
        /// </summary>
        private ADScanConfigurationController _controller;

        public ADScanConfigurationService(ADScanConfigurationController controller)
        {
            this._controller = controller;
        }

        public ADScanConfigurationViewModel GetViewModel()
        {

            ADScanConfigurationViewModel viewModel = new ADScanConfigurationViewModel
            {
                Title = Resources.ADScanConfiguration_Window_Title,
                Notes = Resources.ADScanConfiguration_Notes,
                ActiveDirectoryServer = new StringField
                {
                    Label = Resources.ADScanConfiguration_ActiveDirectoryServer_Label,
                    Value = string.Empty
                },
                Domain = new StringField
                {
                    Label = Resources.ADScanConfiguration_Domain_Label,
                    Value = GetDomain()
                },
                PromptForCredentials = new Field<bool>
                {
                    Label = Resources.ADScanConfiguration_PromptForCredentials_Label,
                    Value = false
                },
                ServersOnly = new Field<bool>
                {
                    Label = Resources.ADScanConfiguration_ServersOnly_Label,
                    Value = false
                },
                ScanButtonText = Resources.ADScanConfiguration_Scan_Button
            };

            // The form values are read when the command runs, not when the view model is built, so
            // the user's edits are picked up.
            Action<object> scan = x => Scan(viewModel.Domain.Value, viewModel.ActiveDirectoryServer.Value, viewModel.PromptForCredentials.Value, viewModel.ServersOnly.Value);
            viewModel.Scan = new RelayCommand(scan);
            Action<object> cancel = x => Cancel();
            viewModel.Cancel = new RelayCommand(cancel);

            return viewModel;
        }

        /// <summary>
        /// Gets the domain excluding the host name. Example: host01.corp.example => corp.example
        /// </summary>
        /// <returns>Domain in a string</returns>
        private string GetDomain()
        {
            // Avoid hard-coding domain component lengths
            var hostParts = Dns.GetHostEntry("").HostName.Split('.').ToList()
                .Skip(1); // Exclude hostname part; we want to keep the domain component only
            // For example, a host name pc7.a.b becomes a.b, and a single-label name such as pc7
            // leaves nothing and returns an empty string.
            return string.Join(".", hostParts);
        }

        private void Scan(string domain, string activeDirectoryServer, bool promptForCredentials, bool serversOnly)
        {
            // The dialog closes only after ScanActiveDirectory returns.
            this._targetManager.ScanActiveDirectory(domain, activeDirectoryServer, promptForCredentials, serversOnly);
            this._controller.CloseModal();
        }

        private void Cancel()
        {
            // Closes without scanning.
            this._controller.CloseModal();
        }
    }
}
