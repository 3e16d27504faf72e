using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.DataProtection.WelleVex;

namespace SeltaRio.Controllers.Windows.Collectors.DataProtection.WelleVex 
{
    /// <summary>
    /// Folder selection page for WelleVex. It passes the state manager to its service without a
    /// null check.
    /// </summary>
    public class WelleVexFolderSelectionController : CustomLinkedListController
    {
        public WelleVexFolderSelectionController(IStateManager stateManager) : base(new _FolderSelection())
        {
            var service = new WelleVexFolderSelectionService(this, stateManager);
            _panel.DataContext = service.GetViewModel();
        }
    }
}
