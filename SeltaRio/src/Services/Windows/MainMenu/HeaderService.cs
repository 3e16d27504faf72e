/*
 * Builds the main menu header's tab buttons and routes every tab switch through one place.
 * GetViewModel creates the view model and adds the buttons in a fixed order, leaving out the
 * upload tab for unregistered users, then selects the Home tab. Each tab button's command, and
 * ChangeTab, calls TabChange. TabChange saves and restores the telemetry context stage for the two
 * tabs that have sub tabs, moves the controller's tab control to the mapped index, and marks the
 * new selection. The tab properties are only filled by GetViewModel, so it must run before
 * ChangeTab, TabChange or GetCurrentHeaderTab.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DotNetPLog;
using SeltaRio.Controllers.Windows.MainMenu;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using MainMenuButtonTabHelper = SeltaRio.Utility.Enums.MainMenuButtonTabHelper;

namespace SeltaRio.Services.Windows.MainMenu
{
    [ExcludeFromCodeCoverage]
    public class HeaderService : BaseModalService<HeaderController, HeaderViewModel>
    {
        private const string HELP_URL_UNREG = "https://help.example/hc/en-us/articles/360034690333";
        private const string HELP_URL_REG = "https://help.example";

        /// <summary>
        /// Singleton that turns a MainMenuButtonTab value into the index of the controller's tab
        /// control; TabChange uses it as the last step before updating the selection.
        /// </summary>
        private MainMenuButtonTabHelper MainMenuButtonInstance =>
            SingeltonBase<MainMenuButtonTabHelper>.Instance;

        /// <summary>
        /// These keep the exact button objects that GetViewModel built, so ChangeTab reaches the
        /// same CurrentContextStage that TabChange saved earlier. SiokitUploadTab is only assigned
        /// for registered users.
        /// </summary>
        private HeaderButton CollectionTab { get; set; }
        private HeaderButton SiokitUploadTab { get; set; }
        private HeaderButton HelpTab { get; set; }
        private HeaderButton AboutTab { get; set; }


        public HeaderService(HeaderController controller)
        {
            _controller = controller;
        }

        public HeaderViewModel GetViewModel()
        {
            // The flag is stored on the view model before the buttons are built, because
            // GetHeaderButtons and GetPortalTab read it from there.
            var isUnregistered = MetaFileHelper.IsUnregisteredUser;
            _viewModel = new HeaderViewModel
            {
                IsUnregistered = isUnregistered,
                HeaderButtons = new ObservableCollection<HeaderButton>(),
                SelectedTab = new NotifyObject<HeaderButton>()
            };
            // GetHeaderButtons adds to the collection created just above and returns that same
            // collection.
            _viewModel.HeaderButtons = GetHeaderButtons();
            // Home is always added first, so this lookup finds it and it starts as the selected
            // tab.
            _viewModel.ChangeSelectedTab(_viewModel.HeaderButtons.Where(w => w.Tab == MainMenuButtonTab.Collection).FirstOrDefault());
            return _viewModel;
        }

        private ObservableCollection<HeaderButton> GetHeaderButtons()
        {
            // The add order sets the button order. Registered users get five buttons: Home,
            // upload, About, Help and portal. Unregistered users get four, with no upload button.
            _viewModel.AddHeaderButton(GetCollectionTab());
            if (!_viewModel.IsUnregistered)
            {
                _viewModel.AddHeaderButton(GetSiokitUploadTab());
            }
            _viewModel.AddHeaderButton(GetAboutTab());
            _viewModel.AddHeaderButton(GetHelpTab());
            _viewModel.AddHeaderButton(GetPortalTab());
            return _viewModel.HeaderButtons;
        }

        private HeaderButton GetCollectionTab()
        {
            // Home starts with Selected status, and every other button starts with None.
            CollectionTab = new HeaderButton
            {
                Status = new NotifyObject<ButtonTabStatus> { Value = ButtonTabStatus.Selected },
                Button = new ButtonObject() { Text = "Home" },
                Tab = MainMenuButtonTab.Collection
            };
            CollectionTab.Button.SetCommand(x => TabChange(CollectionTab));
            return CollectionTab;
        }

        private HeaderButton GetSiokitUploadTab()
        {
            SiokitUploadTab = new HeaderButton
            {
                Status = new NotifyObject<ButtonTabStatus> {Value = ButtonTabStatus.None},
                Button = new ButtonObject() {Text = Strings.GetString((Strings.StringIndex) 354)},
                Tab = MainMenuButtonTab.UploadSiokit
            };
            SiokitUploadTab.Button.SetCommand(x => TabChange(SiokitUploadTab));
            return SiokitUploadTab;
        }

        private HeaderButton GetHelpTab()
        {
            HelpTab = new HeaderButton
            {
                Status = new NotifyObject<ButtonTabStatus> {Value = ButtonTabStatus.None},
                Button = new ButtonObject() {Text = Strings.GetString((Strings.StringIndex) 352)},
                Tab = MainMenuButtonTab.Help
            };
            HelpTab.Button.SetCommand(x => TabChange(HelpTab));
            return HelpTab;
        }

        private HeaderButton GetAboutTab()
        {
            AboutTab = new HeaderButton
            {
                Status = new NotifyObject<ButtonTabStatus> {Value = ButtonTabStatus.None},
                Button = new ButtonObject() {Text = Strings.GetString((Strings.StringIndex) 351)},
                Tab = MainMenuButtonTab.About
            };
            AboutTab.Button.SetCommand(x => TabChange(AboutTab));
            return AboutTab;
        }

        private HeaderButton GetPortalTab()
        {
            // The portal button never goes through TabChange, so pressing it changes neither the
            // selected tab nor the telemetry stage. It isn't stored in a property, so ChangeTab
            // can't reach it.
            System.Action<object> launchOrRegister = x => MetaFileHelper.LaunchWebPortal();
            if (_viewModel.IsUnregistered)
            {
                launchOrRegister = x => MetaFileHelper.GetRegisterUrl();
            }

            var tab = new HeaderButton
            {
                Status = new NotifyObject<ButtonTabStatus> {Value = ButtonTabStatus.None}
            };

            // Unregistered users see the literal text "Register", and their command calls
            // GetRegisterUrl instead of LaunchWebPortal.
            tab.Button = new ButtonObject {Text = _viewModel.IsUnregistered ? "Register" : Strings.GetString((Strings.StringIndex) 355)};
            tab.Tab = MainMenuButtonTab.LaunchWebPortal;
            tab.Button.SetCommand(launchOrRegister);
            return tab;
        }

        public void HideNonSelectedTabs()
        {
            _viewModel.HideNonSelectedTabs();
        }

        public void ShowNonSelectedTabs()
        {
            _viewModel.ShowNonSelectedTabs();
        }

        public void UpdateTabsStatus(List<MainMenuButtonTab> tab, ButtonTabStatus status)
        {
            _viewModel.UpdateTabsStatus(tab, status);
        }

        /// <summary>
        /// Any value other than the four listed, such as LaunchWebPortal, matches no case and
        /// leaves the header unchanged.
        /// </summary>
        public void ChangeTab(MainMenuButtonTab tab)
        {
            switch (tab)
            {
                case MainMenuButtonTab.Collection:
                    TabChange(CollectionTab);
                    break;
                case MainMenuButtonTab.UploadSiokit:
                    TabChange(SiokitUploadTab);
                    break;
                case MainMenuButtonTab.Help:
                    TabChange(HelpTab);
                    break;
                case MainMenuButtonTab.About:
                    TabChange(AboutTab);
                    break;
            }
        }

        public MainMenuButtonTab GetCurrentHeaderTab()
        {
            // Reads the current selection, which is set first by GetViewModel and then by each
            // TabChange.
            return _viewModel.SelectedTab.Value.Tab;
        }

        private void TabChange(HeaderButton value)
        {
            // The selection is read before anything changes, because the stage of the tab being
            // left must be saved before EnterContextStage replaces it.
            var currentTab = _viewModel.SelectedTab.Value;
            if (currentTab.Tab == MainMenuButtonTab.Collection || currentTab.Tab == MainMenuButtonTab.UploadSiokit)
            {
                //Our tab handles sub tabs, so if the tab we are leaving is collection, remember which sub tab we were in
                currentTab.CurrentContextStage = AppRunner.Telemetry.ContextStage;
            }

            if (value.Tab == MainMenuButtonTab.Collection || value.Tab == MainMenuButtonTab.UploadSiokit)
            {
                //Since we have sub tabs... reload the state we were in when coming back to collection or upload siokit
                //If state is not saved, default to the tab name.
                if (string.IsNullOrWhiteSpace(value.CurrentContextStage))
                {
                    // For example, the first time the user enters the upload tab there is no saved
                    // stage, so "UploadSiokit" is entered and remembered on the button.
                    value.CurrentContextStage = value.Tab.ToString();
                }

                AppRunner.Telemetry.EnterContextStage(value.CurrentContextStage);
            }
            else
            {
                // Help and About keep no stage of their own and always enter the enum name, such
                // as "About".
                AppRunner.Telemetry.EnterContextStage(value.Tab.ToString());
            }

            // The visible tab index is moved before the view model selection changes; both use the
            // same enum value.
            _controller.HeaderContent.mainMenuTabControl.SelectedIndex = MainMenuButtonInstance.MapEnumToTab(value.Tab);
            _viewModel.ChangeSelectedTab(value);
        }

        private void GoToHelpPage()
        {
            // Picks one of the two help addresses from the current registration state and opens it
            // through Process.Start.
            var url = MetaFileHelper.IsUnregisteredUser
                ? HELP_URL_UNREG
                : HELP_URL_REG;
            Process.Start(url);
        }
    }
}
