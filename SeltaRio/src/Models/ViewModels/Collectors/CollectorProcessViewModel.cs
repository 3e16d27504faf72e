using System.ComponentModel;
using System.Runtime.CompilerServices;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors
{
    /// <summary>
    /// The frame of a collector flow: its title, category, support text and whether its header
    /// shows (HideCollectorProcessHeader clears it while the flow runs).
    /// </summary>
    public class CollectorProcessViewModel : INotifyPropertyChanged
    {
        private bool _showHeader;

        public event PropertyChangedEventHandler PropertyChanged;

        public string TitleText { get; set; }
        public string SupportText { get; set; }
        public CollectionCategory Category { get; set; }

        public bool ShowHeader
        {
            get => _showHeader;
            set
            {
                _showHeader = value;
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
