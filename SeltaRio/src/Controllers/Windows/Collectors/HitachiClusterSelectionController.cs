/*
 * Controls the Hitachi cluster selection step. It builds the _HitachiClusterSelectionControl panel
 * and binds it to the HitachiClusterSelectionService view model for the given collection type.
 * Connection progress is reported through a ConnectToArrayController modal. Credential requests
 * made through ICredentialsProvider are answered by the service. A successful connection moves the
 * wizard straight to the next linked step instead of staying on this one.
 */
using DotNetPLog;

using SeltaRio.Controllers.Modals.ConnectToArrayController;
using SeltaRio.Models.DataModels;
using SeltaRio.Utility.Enums;

using LinkedListBaseController = SeltaRio.Controllers.Base.LinkedListBaseController<SeltaRio.Controls.Pages.Collectors.Storage.Hitachi._HitachiClusterSelectionControl, SeltaRio.Services.Windows.Collectors.Storage.Hitachi.HitachiClusterSelectionService>;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Shared;

using SeltaRio.Helper;
using SeltaRio.Controls.Pages.Collectors.Storage.Hitachi;
using SeltaRio.Services.Windows.Collectors.Storage.Hitachi;
using SeltaRio.Controllers.Modals.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class HitachiClusterSelectionController : LinkedListBaseController, ICredentialsProvider, IConnectionControllerModal
    {
        #region Global variables

        /// <summary>
        /// Created with the controller so the modal methods have an instance to act on even before
        /// OpenModal replaces it.
        /// </summary>
        private ConnectToArrayController connectionModal = new ConnectToArrayController();

        #endregion

        #region Constructor

        //Constructor of the HitachiClusterSelectionController
        public HitachiClusterSelectionController(CollectionType collectionType) : base(new _HitachiClusterSelectionControl())
        {
            // The service must exist before the DataContext is set, because the view model comes
            // from it.
            _service = new HitachiClusterSelectionService(this);
            _panel.DataContext = _service.GetViewModel(collectionType);
        }

        #endregion

        #region Public Methods

        // Produces the credentials model class
        public CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            // The response model is built by HitachiClusterSelectionService from its own state.
            return _service.GetCredentialsResponseModel();
        }


        /// <summary>
        /// Creates new modal window
        /// </summary>
        public void OpenModal()
        {
            // Replaces the previous modal with a new instance, so later show, close and update
            // calls reach this new window.
            connectionModal = new ConnectToArrayController();
            connectionModal.OpenModal();
        }

        public void ShowDialogModal()
        {
            connectionModal.ShowDialogModal();
        }

        public void CloseModal()
        {
            connectionModal.CloseModal();
        }

        public void HideModal()
        {
            connectionModal.HideModal();
        }

        public void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            connectionModal.UpdateConnectionStatus(target, status);
            // The modal is told the status first; only SUCCESS then advances along the linked list
            // of steps, while any other status leaves the user on this step with the modal showing
            // the result.
            if (status == ConnectionStatusType.SUCCESS)
            {
                base.GoNext();
            }
        }

        // Used to update array information, passes Target and progress for connection bar
        public void UpdateConnectionStatus(Target target, string display, int progress)
        {
            connectionModal.UpdateConnectionStatus(target, display, progress);
        }

        public void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            connectionModal.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        public void SetConnectionError(Target target, string title, string body)
        {           
            connectionModal.SetConnectionError(target, title, body);
        }

        public void RetryConnection()
        {

        }

        #endregion

    }
}
