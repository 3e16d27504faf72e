/*
 * Drives the add-array step of a collector wizard. It builds the _AddArrayControl panel and binds
 * it to the view model that AddArrayService produces for the chosen collection type. Connection
 * progress is relayed into a ConnectToArrayController modal. The service is constructed with this
 * controller, and through ICredentialsProvider credential requests are answered by that service.
 * Every modal method acts on the connectionModal field, so calling OpenModal first gives a fresh
 * window; otherwise they act on the instance created with the controller. A successful connection
 * lists the array on the panel and clears the entry fields for the next one.
 */
using DotNetPLog;

using SeltaRio.Controllers.Modals.ConnectToArrayController;
using SeltaRio.Models.DataModels;
using SeltaRio.Utility.Enums;

using LinkedListBaseController = SeltaRio.Controllers.Base.LinkedListBaseController<SeltaRio.Controls.Windows.Collectors._AddArrayControl, SeltaRio.Services.Collectors.Shared.AddArrayService>;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Helper;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class AddArrayController : LinkedListBaseController, ICredentialsProvider, IConnectionControllerModal
    {
        #region Global variables

        /// <summary>
        /// Created with the controller so the modal methods have an instance to act on even before
        /// OpenModal replaces it.
        /// </summary>
        private ConnectToArrayController connectionModal = new ConnectToArrayController();

        #endregion

        #region Constructor

        //Constructor of the AddArrayControlController
        public AddArrayController(CollectionType type = CollectionType.Avamar) : base(new _AddArrayControl())
        {
            // The service must exist before the DataContext is set, because the view model comes
            // from it.
            _service = new AddArrayService(this);
            _panel.DataContext = _service.GetViewModel(type);
        }

        #endregion

        #region Public Methods

        // Produces the credentials model class
        public CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            // The response model is built by AddArrayService from its own state.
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
            if (status == ConnectionStatusType.SUCCESS)
            {
                // On success the target's name is added to the array list and the address,
                // username and password boxes are emptied so another array can be entered; on any
                // other status the form keeps its input for correction.
                _panel.lsbArrays.Items.Add(target.Name);
                _panel.txtAddress.Text = "";
                _panel.txtUsername.Text = "";
                _panel.pwdPassword.Password = "";
            }

            // The modal is told about every status, after the panel has been updated.
            connectionModal.UpdateConnectionStatus(target, status);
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
