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
        /// <summary>
        /// Retry variant of the Active Directory connection window.
        /// </summary>
        public ADConnectionErrorsController(IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback, ActiveDirectoryScanResults scanResults) : base(ConnectionType.ACTIVE_DIRECTORY_RETRY)
        {
            // _modal is still null here, so the service receives null and not the window built on
            // the next line.
            _service = new ADConnectionErrorsService(this, activeDirectoryConnectionCallback, _modal);
            _modal = new ADConnectionErrorsModal();
            _modal.DataContext = _service.GetViewModel(scanResults);
        }
        #endregion

        /// <summary>
        /// Re-enables the window, for example after a retry attempt.
        /// </summary>
        public void EnableModal()
        {
            _modal.IsEnabled = true;
        }
        public void RefreshScanResults(ActiveDirectoryScanResults scanResults)
        {
            _service.RefreshDataContext(scanResults);
        }
    }
}
