/*
 * Builds the WelleVex options page on an _OptionsSelectionControl panel, bound to a
 * WelleVexOptionsSelectionService view model; neither this controller nor its service receives the
 * state manager.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Services.Collectors.Common;

namespace SeltaRio.Controllers.Windows.Collectors.Data_Protection.WelleVex
{
    /// <summary>
    /// Options page that decides between folder-based and connection-based WelleVex collection.
    /// </summary>
    public class WelleVexOptionsSelectionController : CustomLinkedListController
    {
        public WelleVexOptionsSelectionController() : base(new _OptionsSelectionControl())
        {
            var service = new WelleVexOptionsSelectionService(this);
            _panel.DataContext = service.GetViewModel();
        }
    }
}
