/*
 * Drives the server-list import dialog. It mirrors the model's names as selectable rows, keeps
 * each selected row marked as one of Windows or Linux, and keeps the Select All, All Windows and
 * All Linux checkboxes in line with the rows. Opening a file makes the model reparse, and its
 * change notifications rebuild the rows. The bound commands then edit the rows, and OK collects
 * the selected rows and raises YesClicked so the window closes. Dispose detaches from the model,
 * which otherwise keeps this instance subscribed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.Helper;
using DotNetPLog;
using GartaTro.Collector.Common.Helper;
using RelayCommand = SeltaRio.Models.Commands.RelayCommand;

namespace SeltaRio.SyvoVel.ImportServerList.Impl;

/// <summary>
/// Concrete implementation of <see cref="IImportServerListViewModel"/>
/// </summary>
public class ImportServerListViewModel : IImportServerListViewModel, IDisposable
{
    #region Private Fields
    private readonly IImportServerListModel _model;

    /// <summary>
    /// Assigning the three All flags only notifies and never changes rows, so the methods below
    /// update rows and flags separately.
    /// </summary>
    private bool _allServersSelected;

    private bool _allWindowsSelected;

    private bool _allLinuxSelected;

    private string _filePathText;
    #endregion
    #region Constructors
    public ImportServerListViewModel(IImportServerListModel model)
    {
        _model = model;
        Initialize();
    }
    #endregion
    #region IImportServerListViewModel
    public ObservableCollection<IServerRowViewModel> Results { get; private set; }
        
    /// <summary>
    /// Null until OK runs; then it holds the Windows rows first, followed by the Linux rows.
    /// </summary>
    public IReadOnlyList<IServerRowViewModel> SelectedServers { get; private set; }

    public bool AllServersSelected
    {
        get => _allServersSelected;
        set
        {
            _allServersSelected = value;
            NotifyPropertyChanged();
        }
    }

    public bool AllWindowsSelected
    {
        get => _allWindowsSelected;
        set
        {
            _allWindowsSelected = value;
            NotifyPropertyChanged();
        }
    }

    public bool AllLinuxSelected {
        get => _allLinuxSelected;
        set
        {
            _allLinuxSelected = value;
            NotifyPropertyChanged();
        }
    }

    public string Title { get; set; }

    public string Notes { get; set; }

    public string FileButtonText { get; set; }

    public string FilePathText
    {
        get => _filePathText;
        set
        {
            _filePathText = value;
            NotifyPropertyChanged();
        }
    }

    public string ServerNameColumnHeader { get; set; }

    public string WindowsColumnHeader { get; set; }

    public string LinuxColumnHeader { get; set; }

    public string CancelButtonText { get; set; }

    public string OkButtonText { get; set; }

    public ICommand ToggleResultIsSelected { get; set; }

    public ICommand ToggleAllResultsSelected { get; set; }

    public ICommand OK { get; set; }

    public ICommand Cancel { get; set; }

    public ICommand OpenFile { get; set; }

    public ICommand SelectAllWindows { get; set; }

    public ICommand SelectAllLinux { get; set; }

    public ICommand ToggleOsSelected { get; set; }

    public event EventHandler YesClicked;

    public event EventHandler NoClicked;

    public event EventHandler CancelClicked;

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    public void Dispose()
    {
        // The model outlives this view model, so without unsubscribing every later reparse would
        // keep adding rows to this disposed instance.
        _model.ServerNames.CollectionChanged -= OnServerNamesChanged;

        YesClicked = null;
        NoClicked = null;
        CancelClicked = null;
        PropertyChanged = null;
    }
    #region Private Methods
    private void Initialize()
    {
        // Only later changes to the model reach Results; names the model already holds are not
        // copied in.
        _model.ServerNames.CollectionChanged += OnServerNamesChanged;
            
        Results = new ObservableCollection<IServerRowViewModel>();

        InitializeCommands();
        InitializeLabels();
    }

    private void InitializeCommands()
    {
        ToggleResultIsSelected = new RelayCommand<IServerRowViewModel>(execute =>
        {
            ToggleSingleSelection(execute);
        });

        ToggleAllResultsSelected = new RelayCommand(execute =>
        {
            ToggleAllSelection();
        });

        OK = new RelayCommand(canExecute => CanExecuteOk(),
            execute =>
            {
                ConnectToServer();
            });

        Cancel = new RelayCommand(execute =>
        {
            OnCancel();
        });

        OpenFile = new RelayCommand(execute =>
        {
            OnOpenFile();
        });

        SelectAllWindows = new RelayCommand(execute =>
        {
            SelectAllOperatingSystems(true);
        });
            
        SelectAllLinux = new RelayCommand(execute =>
        {
            SelectAllOperatingSystems(false);
        });
            
        ToggleOsSelected = new RelayCommand(execute =>
        {
            EvaluateAllOneOperatingSystem();
        });
    }
        
    /// <summary>
    /// Treats the row's IsSelected as already holding the state just chosen. A deselected row loses
    /// both OS marks and clears Select All. A selected row is marked Linux if All Linux is checked
    /// and Windows otherwise, and Select All is checked only when no row is left unselected. For
    /// example, selecting the last of three rows with All Linux off marks it Windows and checks
    /// Select All.
    /// </summary>
    private void ToggleSingleSelection(IServerRowViewModel result)
    {
        if(!result.IsSelected)
        {
            //“Select All” should not be selected as long as one server remains unselected.
            AllServersSelected = false;
            result.Windows = false;
            result.Linux = false;
        }
        else
        {
            //Check the “Select All Windows” or “Select All Linux”
            if (AllLinuxSelected)
            {
                result.Windows = false;
                result.Linux = true;
            }
            else
            {
                result.Windows = true;
                result.Linux = false;
            }

            //If the last server is selected through the checkbox, “Select All” should be selected.
            AllServersSelected = Results.FirstOrDefault(x => !x.IsSelected) == null;
        }

        EvaluateAllOneOperatingSystem();
    }

    /// <summary>
    /// Applies the Select All checkbox's current value to every row. Checking it selects all rows
    /// with the same Windows-or-Linux default as a single selection. Unchecking it deselects every
    /// row and clears both OS marks and both All OS checkboxes.
    /// </summary>
    private void ToggleAllSelection()
    {
        // iterate over all the results and tick them
        foreach(var result in Results)
        {
            result.IsSelected = AllServersSelected;
                
            if(AllServersSelected)
            {
                //Use the same check/uncheck behavior
                if (AllLinuxSelected)
                {
                    result.Windows = false;
                    result.Linux = true;
                }
                else
                {
                    result.Windows = true;
                    result.Linux = false;
                }
            }
            else
            {
                result.Windows = false;
                result.Linux = false;
            }
        }

        //“Select All Windows” or “Select All Linux” should be unselected.
        if (!AllServersSelected)
        {
            AllWindowsSelected = false;
            AllLinuxSelected = false;
        }
        else
        {
            EvaluateAllOneOperatingSystem();
        }
    }

    /// <summary>
    /// Sets both All OS checkboxes to the chosen side, then marks only the selected rows;
    /// unselected rows keep both marks off.
    /// </summary>
    private void SelectAllOperatingSystems(bool isWindows)
    {
        // iterate over all the servers that are selected
        AllWindowsSelected = isWindows;
        AllLinuxSelected = !isWindows;

        foreach (var result in Results.Where(result => result.IsSelected))
        {
            result.Windows = isWindows;
            result.Linux = !isWindows;
        }

        EvaluateAllOneOperatingSystem();
    }
        
    /// <summary>
    /// Derives the All Windows and All Linux checkboxes from the selected rows. All Windows checks
    /// only All Windows, all Linux checks only All Linux, a mix clears both, and with no row
    /// selected both are left as they were. For example, two selected rows marked Windows and Linux
    /// clear both checkboxes.
    /// </summary>
    private void EvaluateAllOneOperatingSystem()
    {
        if(Results.FirstOrDefault(result => result.IsSelected) != null)
        {
            // if they’re all windows
            if (Results.FirstOrDefault(result => result.IsSelected && !result.Windows) == null)
            {
                AllWindowsSelected = true;
                AllLinuxSelected = false;
                return;
            }
            
            // if they’re all linux
            if (Results.FirstOrDefault(result => result.IsSelected && !result.Linux) == null)
            {
                AllWindowsSelected = false;
                AllLinuxSelected = true;
                return;
            }
        }
        
        if (Results.FirstOrDefault(result => result.IsSelected) == null)
        {
            return;
        }
        
        AllWindowsSelected = false;
        AllLinuxSelected = false;
    }

    /// <summary>
    /// OK is allowed only while at least one row is selected.
    /// </summary>
    private bool CanExecuteOk()
    {
        return Results.Any(result => result.IsSelected);
    }

    private void ConnectToServer()
    {
        var selectedServers = Results.Where(result => result.IsSelected).ToList();
            
        // Windows rows come before Linux rows whatever their order in the file; for example, rows
        // A marked Linux and B marked Windows give B, then A.
        SelectedServers = selectedServers.Where(result => result.Windows).Concat(selectedServers.Where(result => result.Linux)).ToList();

        // SelectedServers is filled before the event, because the window closes on it and the
        // caller reads SelectedServers afterwards.
        YesClicked?.Invoke(this, EventArgs.Empty);
    }

    private void OnCancel()
    {
        CancelClicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Reset comes from the model clearing its list before a reparse and empties all rows; Add
    /// appends one row per new name. Other actions are ignored.
    /// </summary>
    private void OnServerNamesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if(e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
        {
            Results.Clear();
            return;
        }

        if(e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        {
            // Each row gets a distinct RadioGroupName from its 1-based position: the first name
            // added to an empty list gets "1", the next "2".
            var serial = Results.Count + 1;
            foreach (string newItem in e.NewItems)
            {
                Results.Add(new ServerRowViewModel
                {
                    ServerName = newItem,
                    RadioGroupName = serial.ToString(CultureInfo.InvariantCulture)
                });
                serial++;
            }
        }
    }

    /// <summary>
    /// Only the first chosen file is used, and only when the dialog returns at least one name; a
    /// null or empty result leaves the path and the rows untouched.
    /// </summary>
    private void OnOpenFile()
    {
        var extensions = new List<string>{ "txt" };

        var fileNames = UtilityHelper.OpenFileDialog(false, extensions, "*");
            
        if (fileNames is { Length: > 0 })
        {
            FilePathText = fileNames.First();
            // Parsing runs on the model, and the rows are rebuilt through its change notifications
            // rather than directly here.
            _model.ParseServerListFile(FilePathText);
        }
    }
        
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Apart from FilePathText, these labels raise no change notification, so they are fixed for
    /// the life of the view model.
    /// </summary>
    private void InitializeLabels()
    {
        Title = Strings.GetString(Strings.StringIndex.ImportServerListTitle);
        Notes = Strings.GetString(Strings.StringIndex.ImportServerListNote);
        FileButtonText = Strings.GetString(Strings.StringIndex.ImportServerListImportFile);
        FilePathText = null; 
        ServerNameColumnHeader = Strings.GetString(Strings.StringIndex.ImportServerListServerName);
        WindowsColumnHeader = Strings.GetString(Strings.StringIndex.ImportServerListWindows);
        LinuxColumnHeader = Strings.GetString(Strings.StringIndex.ImportServerListLinux);
        CancelButtonText = Strings.GetString(Strings.StringIndex.ButtonnameCancel);
        OkButtonText = Strings.GetString(Strings.StringIndex.ButtonnameOk);
    }
    #endregion
}
