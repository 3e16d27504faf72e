/*
 * Fills the main menu's tab content. The scan tab gets the user-flow selection panel and the help
 * tab gets the help panel, while an UploadTabController places its own three panels into the
 * upload tab. It also rebuilds the upload tab on request and answers the current category through
 * the scan tab's selection controller.
 */
using System.Diagnostics.CodeAnalysis;
using Collector.Models.Intrefaces;
using SeltaRio.Controllers.Windows.MainMenu.TabControllers.ScanTab;
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Services.Windows.MainMenu;
using SeltaRio.Utility;

namespace SeltaRio.Controllers.Windows.MainMenu
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.MainMenu.Tabs;

    /// <summary>
    /// Controller for the tab content
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HeaderTabContentController : ControlBaseController<_HeaderTabContentControl, HeaderTabContentService>
    {
        /// <summary>
        /// Set to the user-flow select controller during construction and read by
        /// GetCurrentCategory.
        /// </summary>
        private ICategoryDisplay _currentMenuLoader;

        private UserFlowSelectController _userFlowSelectController;
        private UploadTabController _uploadTabController;
        private HelpTabController _helpTabController;

        private HeaderViewModel _headerViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="headerViewModel">Header view model</param>
        public HeaderTabContentController(HeaderViewModel headerViewModel) : base(new _HeaderTabContentControl())
        {
            // The header view model must be stored before InitializeControllers runs, because that
            // method passes it to the help tab.
            _headerViewModel = headerViewModel;
            _service = new HeaderTabContentService(this);

            _panel.DataContext = _service.GetViewModel();

            InitializeControllers();
        }

        /// <summary>
        /// Reinitializes the upload siokit tab
        /// </summary>
        public void ReinitializeUploadTab()
        {
            // Removes the three panels UploadTabController added (selection, progress, success),
            // so the upload grid must hold at least three children.
            _panel.grdUploadIokitTab.Children.RemoveRange(0, 3);

            // Shared references to the old upload controllers are cleared; the new
            // UploadTabController sets them again.
            AppRunner.Settings.CollectorRunProgressControllerUpload = null;
            AppRunner.Settings.SuccessControllerUpload = null;

            _uploadTabController = new UploadTabController(this);
            AppRunner.Telemetry.EnterContextStage("UploadSiokit");
        }

        /// <summary>
        /// Gets the current category name 
        /// </summary>
        /// <returns></returns>
        public string GetCurrentCategory()
        {
            return _currentMenuLoader.GetCurrentCategory();
        }

        /// <summary>
        /// Initializes all of the controls in the tab content
        /// </summary>
        private void InitializeControllers()
        {
            _userFlowSelectController = new UserFlowSelectController();
            _panel.grdScanTab.Children.Add(_userFlowSelectController.Panel);
            _currentMenuLoader = _userFlowSelectController;

            // This panel is not added to a grid here, because UploadTabController adds its own
            // panels to this controller's upload tab grid.
            _uploadTabController = new UploadTabController(this);

            _helpTabController = new HelpTabController(this, _headerViewModel);
            _panel.grdHelpTab.Children.Add(_helpTabController.Panel);

        }
    }
}
