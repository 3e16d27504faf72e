namespace SeltaRio.Controllers.Windows
{
using SeltaRio.Services.Windows;
    using SeltaRio.Utility.Enums;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Windows.Base;
using SeltaRio.Controllers.Windows.MainMenu;
using SeltaRio.Controls.Windows;
using SeltaRio.Utility;
using System.Windows;
using System.Collections.Generic;
using SeltaRio.Controllers.Collectors;

    /// <summary>
    /// Main Menu Controller
    /// </summary>
    public class MainMenuController : WindowControllerBase<MainMenuWindow, MainMenuService>
    {
        /// <summary>
        /// Created in the constructor and lives as long as the window.
        /// </summary>
        private HeaderController _headerController;
        /// <summary>
        /// Null until BeginCollectorProcess and again after a reset, so the members that use it
        /// need a process started.
        /// </summary>
        private CollectorProcessController _collectorProcessController;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainMenuController() : base(new MainMenuWindow())
        {
            InitializeControllers();

            _service = new MainMenuService(this);
            _window.DataContext = _service.GetViewModel();
        }

        /// <summary>
        /// Gets the window
        /// </summary>
        /// <returns></returns>
        public MainMenuWindow GetWindow()
        {
            return _window;
        }

        /// <summary>
        /// Initializes ending phase
        /// </summary>
        public void InitializeEndingPhase(ProgressStatus status, CollectorRunOutputOptions output)
        {
            _collectorProcessController.InitializeEndingPhase(status, output);
        }

        /// <summary>
        /// Begins the collector process
        /// </summary>
        /// <param name="type">Collection Type</param>
        public void BeginCollectorProcess(CollectionType type)
        {
            // Set before the process controller is built, since that controller may read the
            // current collection type.
            AppRunner.Settings.CurrentCollectionType = type;
            _collectorProcessController = new CollectorProcessController();
            HideCollectionType();

            // Added after the type selector at index 0, so the process layout sits at index 1 of
            // grdScanTab.
            _headerController.HeaderContent.grdScanTab.Children.Add(_collectorProcessController.BaseCollectorLayout);
        }

        /// <summary>
        /// Resets the collector process
        /// </summary>
        /// <param name="showMainMenu">True to show the main menu</param>
        public void ResetCollectorProcess(CollectorRunOutputOptions type, bool showMainMenu)
        {
            // Upload runs only rebuild the upload tab; every other run tears down the scan-tab
            // process.
            if (type != CollectorRunOutputOptions.UploadKit && GetCurrentHeaderTab() != MainMenuButtonTab.UploadSiokit)
            {
                // For SyvoVel the process controller and its progress controller are kept
                // alive across the reset.
                if (AppRunner.Settings.CurrentCollectionType != CollectionType.SyvoVel)
                {
                    AppRunner.Settings.CollectorRunProgressController = null;
                    _collectorProcessController = null;
                }
                // Index 0 is the collection-type selector; only a process layout at index 1 is
                // removed.
                if (_headerController.HeaderContent.grdScanTab.Children.Count > 1)
                {
                    _headerController.HeaderContent.grdScanTab.Children.RemoveAt(1);
                }
                if (showMainMenu)
                {
                    ShowCollectionType();
                }
            }

            else
            {
                _headerController.ReinitializeUploadTab();
            }

            AppRunner.ShowNonSelectedTabs();
            // After an SyvoVel run the About and upload tabs are reset to no status.
            if (AppRunner.Settings.CurrentAssetType?.AssetType == CollectionType.SyvoVel)
            {
                AppRunner.UpdateTabsStatus(new List<MainMenuButtonTab> { MainMenuButtonTab.About, MainMenuButtonTab.UploadSiokit }, ButtonTabStatus.None);
            }
        }

        /// <summary>
        /// Hides the header
        /// </summary>
        public void HideCollectorProcessHeader()
        {
            // Throws if no collector process is running.
            _collectorProcessController.HideCollectorProcessHeader();
        }

        /// <summary>
        /// Changes the tab
        /// </summary>
        /// <param name="tab">Clicked tab</param>
        public void ChangeTab(MainMenuButtonTab tab)
        {
            _headerController.ChangeTab(tab);
        }

        /// <summary>
        /// Gets the current tab
        /// </summary>
        /// <returns>Current Tab</returns>
        public MainMenuButtonTab GetCurrentHeaderTab()
        {
            return _headerController.GetCurrentHeaderTab();
        }

        /// <summary>
        /// Hides the non-selected tabs
        /// </summary>
        public void HideNonSelectedTabs()
        {
            _headerController.HideNonSelectedTabs();
        }

        /// <summary>
        /// Shows the non-selected tabs
        /// </summary>
        public void ShowNonSelectedTabs()
        {
            _headerController.ShowNonSelectedTabs();
        }

        /// <summary>
        /// Updates the tab status
        /// </summary>
        /// <param name="tab">Tab</param>
        /// <param name="status">Status</param>
        public void UpdateTabsStatus(List<MainMenuButtonTab> tab, ButtonTabStatus status)
        {
            _headerController.UpdateTabsStatus(tab, status);
        }

        /// <summary>
        /// Hides the main menu window
        /// </summary>
        public void Hide()
        {
            _window.Hide();
        }
        /// <summary>
        /// Hides, rather than removes, the selector at index 0 so ShowCollectionType can bring it
        /// back.
        /// </summary>
        public void HideCollectionType()
        {
            _headerController.HeaderContent.grdScanTab.Children[0].Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Initialize Controllers
        /// </summary>
        private void InitializeControllers()
        {
            _headerController = new HeaderController();

            // Header buttons and tab content go into separate grids of the window.
            _window.grdHeader.Children.Add(_headerController.Panel);
            _window.grdHeaderContent.Children.Add(_headerController.HeaderContent);
        }
        public void ShowCollectionType()
        {
            // The context is entered before the header enters the current category stage inside
            // it.
            AppRunner.Telemetry.EnterContext("MainMenu");
            _headerController.ShowCollectionType();
        }
    }
}
