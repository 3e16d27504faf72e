/*
 * One server row of the server list import window (server flow V1, ImportServerListService): the
 * name read from the file, whether it is chosen, and whether it is reached as Windows (WMI) or Linux
 * (SSH); the two protocol radio buttons of a row share RadioGroupName.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class ImportServerListResultsViewModel : NotifyPropertyBase
    {
        private bool _isSelected;
        private bool _windows;
        private bool _linux;

        public string ServerName { get; set; }

        public string RadioGroupName { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged();
            }
        }

        public bool Windows
        {
            get { return _windows; }
            set
            {
                _windows = value;
                NotifyPropertyChanged();
            }
        }

        public bool Linux
        {
            get { return _linux; }
            set
            {
                _linux = value;
                NotifyPropertyChanged();
            }
        }
    }
}
