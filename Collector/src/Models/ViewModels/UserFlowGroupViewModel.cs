/*
 * Pairs one category with its user flows and a display control. Only RequestedOn is created by the
 * constructor, and Category, UserFlows and UserFlowDisplay stay null until they are assigned.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using SeltaRio.Utility.CustomObjects;

namespace Collector.Models.ViewModels
{
    public class UserFlowGroupViewModel
    {
        public UserFlowGroupViewModel()
        {
            RequestedOn = new NotifyObject<bool>();
        }

        public NotifyObject<bool> RequestedOn { get; set; }

        public CategoryDisplayViewModel Category { get; set; }

        public ObservableCollection<UserFlowViewModel> UserFlows { get; set; }

        public UserControl UserFlowDisplay { get; set; }
    }
}
