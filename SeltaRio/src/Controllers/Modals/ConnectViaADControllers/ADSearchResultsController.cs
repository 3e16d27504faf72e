/*
 * Controller for the Active Directory search-results modal. The service gets this controller and
 * the caller's callback but no window. The window's DataContext is built from the scan results at
 * construction.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Controls.Modals.ConnectViaADModals;
using SeltaRio.SyvoVel.ADSearchResults;
using SeltaRio.Services.Modals.ConnectViaADServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectViaADControllers
{
    [ExcludeFromCodeCoverage]
    public class ADSearchResultsController : BaseModalController<ADSearchResultsModal, ADSearchResultsService>
    {
        #region Constructors
        public ADSearchResultsController(IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback, ActiveDirectoryScanResults scanResults)
        {
            _service = new ADSearchResultsService(this, activeDirectoryConnectionCallback);
            _modal = new ADSearchResultsModal
            {
                DataContext = _service.GetViewModel(scanResults)
            };
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Shows the window modelessly, so the call returns at once while the window stays open.
        /// </summary>
        public override void OpenModal()
        {
            if (_modal == null)
                return;
            AppRunner.AddWindowToStack(_modal);
            _modal.Show();
        }
        /// <summary>
        /// The window leaves AppRunner's stack before Close runs.
        /// </summary>
        public override void CloseModal()
        {
            if (_modal == null)
                return;
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
        #endregion
    }
}
