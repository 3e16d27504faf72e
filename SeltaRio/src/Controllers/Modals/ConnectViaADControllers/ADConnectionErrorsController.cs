/*
 * Controller for the Active Directory connection-errors modal, tagged ACTIVE_DIRECTORY_RETRY. Its
 * service receives this controller, the caller's callback and the window, and builds the
 * DataContext from the scan results.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Controls.Modals.ConnectViaADModals;
using SeltaRio.Services.Modals.ConnectViaADServices;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectViaADControllers
{
    [ExcludeFromCodeCoverage]
    public class ADConnectionErrorsController : ConnectionControllerBaseTemp<ADConnectionErrorsModal, ADConnectionErrorsService>
    {
        #region Constructors
        public ADConnectionErrorsController(IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback, ActiveDirectoryScanResults scanResults) : base(ConnectionType.ACTIVE_DIRECTORY_RETRY)
        {
            // The window is built first, so the service receives it and not null.
            _modal = new ADConnectionErrorsModal();
            _service = new ADConnectionErrorsService(this, activeDirectoryConnectionCallback, _modal);
            _modal.DataContext = _service.GetViewModel(scanResults);
        }
        #endregion

        /// <summary>
        /// Sets IsEnabled to true without a null check. _modal is set by the constructor.
        /// </summary>
        public void EnableModal()
        {
            _modal.IsEnabled = true;
        }
        /// <summary>
        /// New scan results go to the existing service. Neither the window nor the service is
        /// recreated.
        /// </summary>
        public void RefreshScanResults(ActiveDirectoryScanResults scanResults)
        {
            _service.RefreshDataContext(scanResults);
        }
    }
}
