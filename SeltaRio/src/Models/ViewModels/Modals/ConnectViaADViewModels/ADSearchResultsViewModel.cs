/*
 * The Active Directory search results window of the server flow V1 (ADSearchResultsService): the
 * servers the scan found, to be ticked for connecting; UpdateScanResults hands back the scan with
 * the choice.
 */
using SeltaRio.Utility.CustomObjects;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Models.ViewModels.Entities;

namespace SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels
{
    public class ADSearchResultsViewModel : NotifyPropertyBase
    {
        private readonly ActiveDirectoryScanResults _scanResults;
        private bool _allResultsSelected;

        public ADSearchResultsViewModel(ActiveDirectoryScanResults scanResults)
        {
            _scanResults = scanResults;
            Results = new ObservableCollection<ADScanResultViewModel>((scanResults?.Servers ?? new ServerDescriptionFromActiveDirectory[0]).Select(x => new ADScanResultViewModel(x)));
            _allResultsSelected = Results.Count > 0 && Results.All(x => x.IsSelected);
        }

        public string Title { get; set; }
        public string Notes { get; set; }
        public string ServerNameColumnHeader { get; set; }
        public string OperatingSystemColumnHeader { get; set; }
        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }

        public ObservableCollection<ADScanResultViewModel> Results { get; }

        public bool AllResultsSelected
        {
            get { return _allResultsSelected; }
            set
            {
                _allResultsSelected = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand ToggleResultIsSelected { get; set; }
        public ICommand ToggleAllResultsSelected { get; set; }
        public ICommand OK { get; set; }
        public ICommand Cancel { get; set; }

        /// <summary>
        /// The scan the window was built from; each server's TryToAutoConnectThisServer holds the
        /// tick of its row.
        /// </summary>
        public ActiveDirectoryScanResults UpdateScanResults()
        {
            return _scanResults;
        }
    }
}
