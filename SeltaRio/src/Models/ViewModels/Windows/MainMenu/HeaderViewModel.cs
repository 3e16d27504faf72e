/*
 * Models the main menu header as an ordered list of tab buttons, where each button is linked to
 * the one added after it. AddHeaderButton builds the list and its links. ChangeSelectedTab moves
 * the Selected status between buttons, remembers the old selection, and sets a flag on the button
 * that follows the selected one. Hide and show only switch tabs between None and Hidden, leaving
 * the selected tab alone. SelectedTab and HeaderButtons must be assigned before any method is
 * called.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Windows.MainMenu
{
    public class HeaderButton
    {
        public HeaderButton()
        {
            PreviousSelected = new NotifyObject<bool>
            {
                Value = false
            };
        }

        public MainMenuButtonTab Tab { get; set; }
        public ButtonObject Button { get; set; }
        public NotifyObject<ButtonTabStatus> Status { get; set; }
        /// <summary>
        /// Points to the button added right after this one, or null for the last button.
        /// </summary>
        public HeaderButton Next { get; set; }
        /// <summary>
        /// Set true by ChangeSelectedTab when the button just before this one is selected.
        /// </summary>
        public NotifyObject<bool> PreviousSelected { get; set; }
        public string CurrentContextStage { get; set; }
    }

    public class HeaderViewModel
    {
        public bool IsUnregistered { get; set; }
        public NotifyObject<HeaderButton> SelectedTab { get; set; }
        public ObservableCollection<HeaderButton> HeaderButtons { get; set; }
        public HeaderButton LastSelected { get; set; }

        public void AddHeaderButton(HeaderButton headerButton)
        {
            // HeaderButtons must already exist. The current last button is linked to the new one
            // before the new one is appended.
            var last = HeaderButtons.Count > 0 ? HeaderButtons.Last() : null;
            if (last != null)
            {
                last.Next = headerButton;
            }

            HeaderButtons.Add(headerButton);
        }

        public void ChangeSelectedTab(HeaderButton newSelected)
        {
            // The old selection, which may be null, is recorded before anything is changed. When
            // the same tab is reselected, it becomes its own LastSelected.
            LastSelected = SelectedTab.Value;

            if (SelectedTab.Value != null)
            {
                // Example with tabs A, B and C, moving the selection from A to B: A becomes None
                // and B.PreviousSelected is cleared; then B becomes Selected and
                // C.PreviousSelected is set true.
                SelectedTab.Value.Status.Value = ButtonTabStatus.None;
                if (SelectedTab.Value.Next != null)
                {
                    SelectedTab.Value.Next.PreviousSelected.Value = false;
                }
            }

            newSelected.Status.Value = ButtonTabStatus.Selected;
            if (newSelected.Next != null)
            {
                newSelected.Next.PreviousSelected.Value = true;
            }

            SelectedTab.Value = newSelected;
        }

        public void HideNonSelectedTabs()
        {
            UpdateTabVisibility(false);
        }

        public void ShowNonSelectedTabs()
        {
            UpdateTabVisibility(true);
        }

        private void UpdateTabVisibility(bool show)
        {
            // Hiding affects only tabs in None, and showing affects only tabs in Hidden. A
            // Selected tab or a tab in any other status is never changed here.
            var tabs = HeaderButtons.ToList();
            if (show)
            {
                tabs = tabs.Where(w => w.Status.Value == ButtonTabStatus.Hidden).ToList();
            }
            else
            {
                tabs = tabs.Where(w => w.Status.Value == ButtonTabStatus.None).ToList();
            }

            foreach (var headerButton in tabs)
            {
                // The LaunchWebPortal tab is left out, so these calls never hide or show it.
                if (headerButton.Tab != MainMenuButtonTab.LaunchWebPortal)
                {
                    headerButton.Status.Value = show ? ButtonTabStatus.None : ButtonTabStatus.Hidden;
                }
            }
        }

        //this method will only change the status to any given header buttons. It does not change the actual visibility OR selected states
        public void UpdateTabsStatus(System.Collections.Generic.List<MainMenuButtonTab> tab, ButtonTabStatus status)
        {
            // The tab list must not be null. Every button whose Tab is in the list gets the
            // status, including duplicates and the selected tab.
            foreach (var headerButton in HeaderButtons.Where(w => tab.Contains(w.Tab)))
            {
                headerButton.Status.Value = status;
            }
        }
    }
}
