/*
 * Generic message window that loads its markup and follows left-button drags; excluded from code
 * coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Generic;

[ExcludeFromCodeCoverage]
public partial class MessageModal
{
    public MessageModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only the left button starts a drag, as DragMove demands.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
