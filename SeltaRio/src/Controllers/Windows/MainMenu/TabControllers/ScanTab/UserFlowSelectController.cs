/*
 * Builds the scan tab's user-flow selection panel and exposes the current category name, which
 * HeaderTabContentController reads through ICategoryDisplay.
 */
namespace SeltaRio.Controllers.Windows.MainMenu.TabControllers.ScanTab
{
using Collector.Models.Intrefaces;
    using SeltaRio.Controllers.Base;
    using SeltaRio.Controls.Pages.MainMenuTabs.ScanTab;
using SeltaRio.Services.Windows.MainMenu.TabServices.ScanTab;
using SeltaRio.Utility;

    /// <summary>
    /// Main Controller for select type screen
    /// </summary>
    public class UserFlowSelectController : ControlBaseController<_UserFlowSelect, UserFlowSelectService>, ICategoryDisplay
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public UserFlowSelectController() : base(new _UserFlowSelect())
        {
            _service = new UserFlowSelectService(this);
            Collector.Models.ViewModels.UserFlowSelectViewModel viewModel = _service.GetViewModel();

            _panel.DataContext = viewModel;
            // The register text is filled only when the view model has public collector text; with
            // null or empty text the control is left as it is.
            if (!string.IsNullOrEmpty(viewModel.PublicCollectorText))
            {
                _panel.RegisterText.AddTextWithLinks(viewModel.PublicCollectorText);
            }

        }

        /// <summary>
        /// Gets the current category name
        /// </summary>
        /// <returns></returns>
        public string GetCurrentCategory()
        {
            // Delegates to the service; HeaderController.ShowCollectionType uses the result as a
            // telemetry stage name.
            return _service.GetCurrentCategory();
        }
    }
}
