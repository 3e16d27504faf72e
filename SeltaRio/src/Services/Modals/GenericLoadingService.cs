/*
 * Supplies a loading dialog with localized Connecting and Cancel texts and a cancel command.
 * Cancelling asks the shared target manager to stop connecting the target held by the base class,
 * then closes the dialog.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next;
using System;
using System.Text;

namespace SeltaRio.Services.Modals
{
    public class GenericLoadingService : ConnectionServiceBase<GenericLoadingController, GenericLoadingViewModel>
    {

        public GenericLoadingService(GenericLoadingController controller) : base(controller)
        {

        }

        /// <summary>
        /// The cancel command calls back into this service rather than the view model, so it acts
        /// on whichever target the base holds at the moment of the click.
        /// </summary>
        public GenericLoadingViewModel GetViewModel()
        {
            var viewModel = new GenericLoadingViewModel()
            {
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                ConnectingText = Strings.GetString(Strings.StringIndex.Connecting)
            };

            // Setting Actional commands for Model

            Action<object> cancelAction = x =>
            {
                this.Cancel();
            };

            viewModel.CancelButtonAction = new RelayCommand(cancelAction);

            _viewModel = viewModel;

            return viewModel;
        }

        public void Cancel()
        {
            // The connection is cancelled before the dialog closes, so the modal stays open until
            // the cancel request has been issued.
            this._targetManager.CancelTargetConnection(this._target);
            this._controller.CloseModal();
        }

    }
}
