using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Services.Windows.MainMenu;
using SeltaRio.Utility.Converters;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controllers.Windows.MainMenu
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.MainMenu;
using SeltaRio.Controls.Windows.MainMenu.Tabs;

    /// <summary>
    /// Header Controller
    /// </summary>
    public class HeaderController : ControlBaseController<_Header, HeaderService>
    {
        private HeaderTabContentController _headerTabContentController;

        /// <summary>
        /// Constructor
        /// </summary>
        public HeaderController() : base(new _Header())
        {
            _service = new HeaderService(this);

            HeaderViewModel viewModel = _service.GetViewModel();
            _panel.DataContext = viewModel;

            AddHeaderButtons(viewModel);
            // Built after the buttons so HeaderContent is available once the constructor returns.
            _headerTabContentController = new HeaderTabContentController(viewModel);
        }

        /// <summary>
        /// Adds all of the header buttons
        /// </summary>
        /// <param name="viewModel"></param>
        private void AddHeaderButtons(HeaderViewModel viewModel)
        {
            // Each tab value is mapped to its button style by the same converter used elsewhere
            // for tabs.
            ButtonToHeaderTabConverter converter = new ButtonToHeaderTabConverter();

            int i = 0;

            foreach (HeaderButton item in viewModel.HeaderButtons)
            {
                Style tabStyle = converter.Convert(item.Tab, typeof(Button), null, System.Globalization.CultureInfo.CurrentCulture) as Style;

                Button button = new Button() { Style = tabStyle, DataContext = item, IsTabStop = false };

                _panel.HeaderGrid.Children.Add(button);
                // Buttons fill grid columns 0, 1, 2… in the order of HeaderButtons, so that order
                // sets the on-screen tab order.
                Grid.SetColumn(button, i++);
            }
        }

        /// <summary>
        /// Changes the tab
        /// </summary>
        /// <param name="tab">Selected tab</param>
        public void ChangeTab(MainMenuButtonTab tab)
        {
            _service.ChangeTab(tab);
        }

        public MainMenuButtonTab GetCurrentHeaderTab()
        {
            return _service.GetCurrentHeaderTab();
        }

        /// <summary>
        /// Header Content
        /// </summary>
        public _HeaderTabContentControl HeaderContent => _headerTabContentController.Panel;


        /// <summary>
        /// Hides the non-selected tabs
        /// </summary>
        public void HideNonSelectedTabs()
        {
            _service.HideNonSelectedTabs();
        }

        /// <summary>
        /// Shows the non-selected tabs
        /// </summary>
        public void ShowNonSelectedTabs()
        {
            _service.ShowNonSelectedTabs();
        }

        /// <summary>
        /// Updates the tab status (loading, completed, etc), defaults to none
        /// </summary>
        /// <param name="tab">Selected tabs</param>
        /// <param name="status">Status of tab</param>
        public void UpdateTabsStatus(List<MainMenuButtonTab> tab, ButtonTabStatus status)
        {
            _service.UpdateTabsStatus(tab, status);
        }

        /// <summary>
        /// Reinitializes the upload siokit tab
        /// </summary>
        public void ReinitializeUploadTab()
        {
            _headerTabContentController.ReinitializeUploadTab();
        }

        /// <summary>
        /// Shows the information to add a new collection type
        /// </summary>
        public void ShowCollectionType()
        {
            // Assumes the collection-type selector is child 0 of grdScanTab, as MainMenuController
            // adds it.
            HeaderContent.grdScanTab.Children[0].Visibility = Visibility.Visible;
            String stageName = _headerTabContentController.GetCurrentCategory();
            AppRunner.Telemetry.EnterContextStage(stageName);
        }
    }
}
