/*
 * Holds one row of the imported server list: its name, whether it is selected, and whether it is
 * marked Windows or Linux. The three flags raise PropertyChanged on every set, even when the value
 * is unchanged. ServerName and RadioGroupName raise nothing, so later changes to them would not
 * reach bindings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SeltaRio.SyvoVel.ImportServerList.Impl;
#nullable enable
/// <summary>
/// Base class for <see cref="IServerRowViewModel"/> implementations
/// </summary>
public class BaseServerRowViewModel : IServerRowViewModel
{
    private bool _isSelected;
    private bool _linux;
    private bool _windows;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            NotifyPropertyChanged();
        }
    }

    public string ServerName { get; set; }

    public bool Linux
    {
        get => _linux;
        set
        {
            _linux = value;
            NotifyPropertyChanged();
        }
    }

    public bool Windows
    {
        get => _windows;
        set
        {
            _windows = value;
            NotifyPropertyChanged();
        }
    }

    public string? RadioGroupName { get; set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    public void NotifyPropertyChanged([CallerMemberName] string propertyName = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
