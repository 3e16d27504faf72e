/*
 * Confirmation window that loads its markup and moves when the left mouse button drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Dossier;

public partial class DossierCancelConfirmationModal
{
    public DossierCancelConfirmationModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Other buttons are ignored because DragMove requires the left button down.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
