/*
 * Success window that only loads its markup and can be dragged with the left mouse button; code
 * coverage tools skip it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using SeltaRio.SyvoVel.ErrorMessage;

namespace SeltaRio.Controls.Modals.MessageModals;

[ExcludeFromCodeCoverage]
public partial class SuccessModal
{
    public SuccessModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Presses of other buttons are skipped because DragMove needs the left one down.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
