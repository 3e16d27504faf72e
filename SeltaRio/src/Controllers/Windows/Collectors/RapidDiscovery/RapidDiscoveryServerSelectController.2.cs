/*
 * Wraps the server selection panel and its service; the service gets the caller's state manager.
 * The constructor binds the service's view model to the panel. PromptForSaveConfig, which
 * RapidDiscoveryController calls on application exit, only forwards to the service. GetPanel
 * returns the same panel instance that was passed to the base.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.RapidDiscovery;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.RapidDiscovery;
using GartaTro.Collector.Common.Helper;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.RapidDiscovery
{
    /// <summary>
    ///  Main association of Server Selector panel. 
    /// </summary>
    public class RapidDiscoveryServerSelectController : LinkedListBaseController<_RapidDiscoveryServerSelectControl, RapidDiscoveryServerSelectService>
    {
        public RapidDiscoveryServerSelectController(IStateManager stateManager) : base(new _RapidDiscoveryServerSelectControl())
        {
            _service = new RapidDiscoveryServerSelectService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        public void PromptForSaveConfig()
        {
            _service.PromptForSaveConfig();
        }

        public _RapidDiscoveryServerSelectControl GetPanel()
        {
            return _panel;
        }
    }
}
