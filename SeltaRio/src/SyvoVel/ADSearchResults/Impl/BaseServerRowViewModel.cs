/*
 * One selectable result row: a name, an operating system and a selection flag that raises
 * PropertyChanged only when its value actually changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SeltaRio.SyvoVel.ADSearchResults.Impl
{
    public class BaseServerRowViewModel : IServerRowViewModel
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Skipping equal values keeps select-all loops from raising events for rows
                // already in the wanted state.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string ServerName { get; set; }

        public string OperatingSystem { get; set; }

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
