/*
 * Controller for the Active Directory connections modal, tagged ACTIVE_DIRECTORY. It builds the
 * window and passes this controller and the caller's callback to a new service, but not the
 * window. It then sets the DataContext to the view model the service derives from the scan
 * results.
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
    public class ADConnectionsController : ConnectionControllerBaseTemp<ADConnectionsModal, ADConnectionsService>
    {
        #region Constructors
        public ADConnectionsController(IActiveDirectoryConnectionCallback   activeDirectoryConnectionCallback, ActiveDirectoryScanResults scanResults): base(ConnectionType.ACTIVE_DIRECTORY)
        {
            _modal = new ADConnectionsModal();
            _service = new ADConnectionsService(this, activeDirectoryConnectionCallback);
            _modal.DataContext = _service.GetViewModel(scanResults);
        }
        #endregion
    }
}
