/*
 * View model for one category entry, with plain properties plus three NotifyObject<bool> flags.
 * The constructor creates all three flags so none is null, and a new entry starts visible and
 * enabled but not selected.
 */
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace Collector.Models.ViewModels
{
    public class CategoryDisplayViewModel: NotifyPropertyBase
    {

        public CategoryDisplayViewModel()
        {
            IsSelected = new NotifyObject<bool>();
            IsVisible = new NotifyObject<bool>();
            IsVisible.Value = true;

            IsEnabled = new NotifyObject<bool>() { Value = true };
        }
        public string AutomationId { get; set; }
        public string CategoryName { get; set; }

        public string CategoryId { get; set; }

        /// <summary>
        /// Computed on each read by appending "_Style" to CategoryId, so "A" gives "A_Style" and a
        /// null CategoryId gives "_Style".
        /// </summary>
        public string CategoryStyle => CategoryId + "_Style";
        public string RequestedText { get; set; }
        public bool IsRequested { get; set; }
        public bool IsInPublicCollector { get; set; }

        public bool IsToggled { get; set; }

        public NotifyObject<bool> IsVisible { get; set; }

        public NotifyObject<bool> IsEnabled { get; set; }

        public ICommand SwitchCategory { get; set; }

        public NotifyObject<bool> IsSelected { get; set; }
    }
}
