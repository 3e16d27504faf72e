/*
 * Lists the servers found by the last directory scan as selectable rows, all unselected at first,
 * and lets the operator keep a subset. On OK the unselected servers are handed to the discovery
 * model for removal and YesClicked fires; Cancel only fires CancelClicked and leaves the model
 * untouched. The header "select all" flag and the row flags are kept in step by the two toggle
 * commands, which read the flags as already changed, so the view must update the bound value
 * before invoking the command.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Models.Commands;
using SeltaRio.SyvoVel.ServerDiscovery;

namespace SeltaRio.SyvoVel.ADSearchResults.Impl
{
    public class ADSearchResultsViewModel : IADSearchResultsViewModel
    {
        public event EventHandler YesClicked;

        public event EventHandler NoClicked;

        public event EventHandler CancelClicked;

        public event PropertyChangedEventHandler PropertyChanged;

        private readonly IServerDiscoveryModel _serverDiscoveryModel;

        private bool _allResultsSelected;

        public ADSearchResultsViewModel(IServerDiscoveryModel serverDiscoveryModel)
        {
            _serverDiscoveryModel = serverDiscoveryModel;
            Initialize();
            // Order matters: Initialize creates Results, which LoadScanResults fills.
            LoadScanResults();
        }

        public string Title { get; set; }

        public string Notes { get; set; }

        public bool AllResultsSelected
        {
            get => _allResultsSelected;
            set
            {
                _allResultsSelected = value;
                NotifyPropertyChanged();
            }
        }

        public string ServerNameColumnHeader { get; set; }

        public string OperatingSystemColumnHeader { get; set; }

        public ObservableCollection<IServerRowViewModel> Results { get; set; }

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public ICommand ToggleResultIsSelected { get; set; }

        public ICommand ToggleAllResultsSelected { get; set; }

        public ICommand OK { get; set; }

        public ICommand Cancel { get; set; }

        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;

            PropertyChanged = null;
        }

        private void Initialize()
        {
            Results = new ObservableCollection<IServerRowViewModel>();

            Title = Strings.GetString(Strings.StringIndex.RESULTS_FOUND);
            Notes = Strings.GetString(Strings.StringIndex.RESULTS_FOUND_NOTE);
            ServerNameColumnHeader = Strings.GetString(Strings.StringIndex.SERVER_NAME);
            OperatingSystemColumnHeader = Strings.GetString(Strings.StringIndex.OPERATING_SYSTEM);
            OkButtonText = Strings.GetString(Strings.StringIndex.OK_UPPERCASE);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL_UPPERCASE);

            ToggleResultIsSelected = new RelayCommand<IServerRowViewModel>(execute => ToggleSingleSelection(execute));
            ToggleAllResultsSelected = new RelayCommand(execute => ToggleAllSelection());
            OK = new RelayCommand(
                canExecute => Results.Any(result => result.IsSelected),
                execute => OnOk());
            Cancel = new RelayCommand(execute => OnCancel());
        }
        
        private void OnOk()
        {
            var unselectedServers = Results
                .Where(result => !result.IsSelected)
                .OfType<ServerRowViewModel>()
                .Select(row => row.Server)
                .ToList();

            // The model is updated before YesClicked, so the dialog closes only after the removal
            // is done.
            _serverDiscoveryModel.RemoveAdScannedResults(unselectedServers);

            YesClicked?.Invoke(this, EventArgs.Empty);
        }

        private void LoadScanResults()
        {
            Results.Clear();
            // With no scan results the list stays empty and the header flag keeps its current
            // value.
            if (_serverDiscoveryModel.AdScannedResults == null)
            {
                return;
            }
            foreach (var result in _serverDiscoveryModel.AdScannedResults)
            {
                Results.Add(new ServerRowViewModel
                {
                    ServerName = result.Name,
                    OperatingSystem = result.OperatingSystem,
                    IsSelected = false,
                    Server = result
                });
            }
            // Rows start unselected, so this is false after a load; the Any guard stops an empty
            // list from reading as all selected, because All returns true for an empty sequence.
            AllResultsSelected = Results.Any() && Results.All(result => result.IsSelected);
        }

        private void ToggleSingleSelection(IServerRowViewModel result)
        {
            // Clearing any row always clears the header flag.
            if (!result.IsSelected)
            {
                AllResultsSelected = false;

                return;
            }

            // Selecting a row sets the header only when no unselected row remains; with 3 rows of
            // which 2 are selected, checking the third sets it to true.
            var allSelected = Results.FirstOrDefault(row => !row.IsSelected) == null;
            AllResultsSelected = allSelected;
        }

        private void ToggleAllSelection()
        {
            foreach (var result in Results)
            {
                // Copies the header value to every row; rows already in that state raise no change
                // event, because the row setter compares first.
                result.IsSelected = AllResultsSelected;
            }
        }

        private void OnCancel()
        {
            CancelClicked?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
