/*
 * Selection state that holds a collection of categories, a SelectedCategory wrapper, the groups of
 * user flows and their texts. The constructor creates only the wrapper, so both collections start
 * null.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Utility.CustomObjects;

namespace Collector.Models.ViewModels
{
    public class UserFlowSelectViewModel
    {
        public UserFlowSelectViewModel()
        {
            SelectedCategory = new NotifyObject<CategoryDisplayViewModel>();
        }

        /// <summary>
        /// This is the WPF Visibility enum, and it stays Visible, its zero value, unless set.
        /// </summary>
        public Visibility ShowRequestedSwitch { get; set; }

        public string RequestedText { get; set; }

        public string PublicCollectorText { get; set; }
        public bool IsPublicCollector { get; set; }

        public ObservableCollection<CategoryDisplayViewModel> Categories { get; set; }

        public NotifyObject<CategoryDisplayViewModel> SelectedCategory { get; set; }

        public ObservableCollection<UserFlowGroupViewModel> UserFlows { get; set; }
    }
}
