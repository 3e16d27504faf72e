/*
 * Runs the cluster selection step of a collector wizard and also acts as the credentials provider
 * and connection modal for that step. The constructor asks ClusterSelectionService for a view
 * model matching the collection type, fills in its duration options and turns two of its
 * paragraphs into hyperlink text on the panel. Credential requests are answered entirely by the
 * service. Modal and status calls are passed on to a ConnectToArrayController. A SUCCESS status
 * also moves the wizard on through GoNext.
 */
using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Helper;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Windows.Collectors.Storage.NetApp;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class ClusterSelectionController : LinkedListBaseController<_ClusterSelectionControl, ClusterSelectionService>, ICredentialsProvider, IConnectionControllerModal
    {
        /// <summary>
        /// Created here as well as in OpenModal, so the show, hide, close and status calls have an
        /// instance even before OpenModal runs.
        /// </summary>
        private Modals.ConnectToArrayController.ConnectToArrayController connectionModal = new Modals.ConnectToArrayController.ConnectToArrayController();
        public ClusterSelectionController(CollectionType collectionType) : base(new _ClusterSelectionControl())
        {
            _service = new ClusterSelectionService(this);
            // DataContext has to be set before the next line, which casts it to
            // ClusterSelectionViewModel and throws InvalidCastException if the service returns any
            // other type.
            _panel.DataContext = _service.GetViewModel(collectionType);
            ClusterSelectionViewModel viewmodel = (ClusterSelectionViewModel)_panel.DataContext;
            _service.SetDurationOptions(viewmodel);
            _panel.AddHyperlinkText(ref _panel.txbParagraphThree, viewmodel.ParagraphThree);
            _panel.AddHyperlinkText(ref _panel.txbParagraphTwo, viewmodel.ParagraphTwo);
        }

        /// <summary>
        /// All four parameters are ignored; the response model comes wholly from the service.
        /// </summary>
        public CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            return _service.GetCredentialsResponseModel();
        }

        public void OpenModal()
        {
            // Each open builds a fresh modal instance, so the earlier modal's state is not reused;
            // later status calls go to this new instance.
            connectionModal = new Modals.ConnectToArrayController.ConnectToArrayController();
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
            // The modal is updated first, so it shows the status before a SUCCESS moves the wizard
            // on.
            connectionModal.UpdateConnectionStatus(target, status);
            // Only SUCCESS advances the wizard; every other status only updates the modal.
            if (status == ConnectionStatusType.SUCCESS)
            {
                GoNext();
            }
        }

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

        /// <summary>
        /// Retry requests have no effect in this controller.
        /// </summary>
        public void RetryConnection()
        { }
    }
}
