using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.CustomControls
{
    /// <summary>
    /// an enum specifying the different states a day can have while being rendered.
    /// </summary>
    public enum DayStatus
    {
        None,
        NotVisible,
        GrayOut,
        Selected,
        Selectable
    }
}
