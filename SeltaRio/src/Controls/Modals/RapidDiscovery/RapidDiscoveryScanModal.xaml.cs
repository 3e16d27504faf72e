/*
 * Keeps the view model's select-all flags in line with which directory units are checked in the
 * scan window. Each row checkbox change recounts the selection through UpdateSelectAll.
 * SelectAll_Click flips every unit at once, and while it runs the _selectAll flag holds off those
 * per-row recounts until one final recount. The window can also be dragged with the left mouse
 * button.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;

namespace SeltaRio.Controls.Modals.RapidDiscovery;

/// <summary>
///     Interaction logic for RapidDiscoveryScanModal.xaml
/// </summary>
[ExcludeFromCodeCoverage]
public partial class RapidDiscoveryScanModal : Window
{
    private bool _selectAll;

    /// <summary>
    /// The cast throws if DataContext is of any other type, so the view model must be set before
    /// these handlers fire.
    /// </summary>
    private RapidDiscoveryScanModalViewModel
        _dataContext => (RapidDiscoveryScanModalViewModel)DataContext;

    public RapidDiscoveryScanModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    private void CheckboxChanged_Event(object sender, RoutedEventArgs args)
    {
        // While SelectAll_Click is flipping units, each row's change is skipped here, because that
        // method recounts once at the end.
        if (!_selectAll) UpdateSelectAll();
    }

    private void SelectAll_Click(object sender, RoutedEventArgs e)
    {
        // Since we are doing a check event, the event will trigger multiple times.
        _selectAll = true;
        // If any unit is unchecked, every unit becomes checked; otherwise all are cleared. For
        // example, 3 of 5 checked becomes 5 of 5, and 5 of 5 becomes 0 of 5.
        if (_dataContext.OuList.Value.Any(c => !c.Selected.Value))
            foreach (var ouItem in _dataContext.OuList.Value)
                ouItem.Selected.Value = true;
        else
            foreach (var ouItem in _dataContext.OuList.Value)
                ouItem.Selected.Value = false;

        UpdateSelectAll();
        _selectAll = false;
    }

    private void UpdateSelectAll()
    {
        // The total comes from OuCount, not from the list length, so the branches compare against
        // that value; a selected count above it falls to the last branch, which sets the same
        // flags as none selected.
        var totalCount = _dataContext.OuCount.Value;
        var selectCount = _dataContext.OuList.Value.Count(c => c.Selected.Value);
        if (selectCount == 0)
        {
            _dataContext.AllSelected.Value = false;
            _dataContext.PartialSelected.Value = false;
            _dataContext.NoneSelected.Value = true;
            _dataContext.AnySelected.Value = false;
        }
        else if (selectCount == totalCount)
        {
            _dataContext.AllSelected.Value = true;
            _dataContext.PartialSelected.Value = false;
            _dataContext.NoneSelected.Value = false;
            _dataContext.AnySelected.Value = true;
        }
        else if (selectCount < totalCount)
        {
            _dataContext.AllSelected.Value = false;
            _dataContext.PartialSelected.Value = true;
            _dataContext.NoneSelected.Value = false;
            _dataContext.AnySelected.Value = true;
        }
        else
        {
            _dataContext.AllSelected.Value = false;
            _dataContext.PartialSelected.Value = false;
            _dataContext.NoneSelected.Value = true;
            _dataContext.AnySelected.Value = false;
        }
    }

    // Drag functionality for custom window
    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
