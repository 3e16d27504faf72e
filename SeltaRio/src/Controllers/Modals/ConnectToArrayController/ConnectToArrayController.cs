/*
 * Shows a generic loading modal while connecting to an array, using the view model supplied by its
 * connection service.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Services.Modals.ConnectToArrayServices;
using System.Diagnostics.CodeAnalysis;


namespace SeltaRio.Controllers.Modals.ConnectToArrayController
{
    [ExcludeFromCodeCoverage]
    public class ConnectToArrayController :
        ConnectionControllerBase<GenericLoadingModal, ConnectToArrayService>
    {
        #region Constructors
        public ConnectToArrayController()
        {
            _service = new ConnectToArrayService(this);
            _modal = new GenericLoadingModal();
            // DataContext is assigned right after creation, so bindings resolve against the
            // service's view model on first display.
            _modal.DataContext = _service.GetViewModel();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Updates the controls with the cancel graphic.
        /// </summary>
        public void Cancel()
        {
            // Only forwards to the service, which holds the displayed state.
            _service.Cancel();
        }
        #endregion Methods
    }
}
