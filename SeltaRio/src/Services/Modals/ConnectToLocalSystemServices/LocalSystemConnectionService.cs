/*
 * Shows a cancel-only dialog while the local machine is connected as a target. GetViewModel stores
 * the view model and wires Cancel, and StartConnection asks the target manager to add the local
 * system.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ConnectoToLocalSystemViewModels;
using SeltaRio.Properties;
using System;
using SeltaRio.Controllers.Modals.ConnectToLocalSystemControllers;

namespace SeltaRio.Services.Modals.ConnectToLocalSystemServices
{
    public class LocalSystemConnectionService : ConnectionServiceBase<LocalSystemConnectionController, LocalSystemConnectionViewModel>
    {
        public LocalSystemConnectionService(LocalSystemConnectionController controller) : base(controller){}

        /// <summary>
        /// Gets the ViewModel
        /// </summary>
        public LocalSystemConnectionViewModel GetViewModel()
        {
            Action<object> method = x => Cancel();
            LocalSystemConnectionViewModel viewModel = new LocalSystemConnectionViewModel
            {
                CancelButtonText = Resources.General_Buttons_Cancel,
                Cancel = new RelayCommand(method)
            };

            this._viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Method to start target connection
        /// </summary>
        public void StartConnection()
        {
            // Takes no address or protocol; the target manager supplies the local system itself.
            _targetManager.AddLocalSystemAsTarget();
        }

        /// <summary>
        /// Method to Cancel the connection
        /// </summary>
        private void Cancel()
        {
            // Cancels the recorded target first and only then closes the dialog.
            _targetManager.CancelTargetConnection(this._target);
            this._controller.CloseModal();
        }
    }
}
