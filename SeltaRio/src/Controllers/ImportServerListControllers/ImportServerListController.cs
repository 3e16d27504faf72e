/*
 * Builds the server-list import dialog and binds the view model from its service. The base is
 * given ConnectionType.IMPORT_SERVER_LIST. The directory connection callback is handed straight to
 * the service along with this controller, and the controller keeps no copy of it.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Services.Modals.ImportServerListServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SeltaRio.Utility.Enums;

using SeltaRio.SyvoVel.ImportServerList;
namespace SeltaRio.Controllers.ImportServerListControllers
{
    [ExcludeFromCodeCoverage]
    public sealed class ImportServerListController : ConnectionControllerBaseTemp<ImportServerListModal, ImportServerListService>
    {
        public ImportServerListController(IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback)
            : base (ConnectionType.IMPORT_SERVER_LIST)
        {
            _service = new ImportServerListService(this, activeDirectoryConnectionCallback);
            _modal = new ImportServerListModal();
            _modal.DataContext = _service.GetViewModel();
        }
    }
}
