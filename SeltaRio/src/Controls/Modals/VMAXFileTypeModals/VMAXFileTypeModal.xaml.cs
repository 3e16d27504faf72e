/*
 * Window of VMAXFileTypeController: asks whether the VMAX export files are TTP or BTP. Moves when
 * dragged with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.VMAXFileTypeModals;

public partial class VMAXFileTypeModal : Window
{
    public VMAXFileTypeModal()
    {
        InitializeComponent();
        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            DragMove();
        }
    }
}
