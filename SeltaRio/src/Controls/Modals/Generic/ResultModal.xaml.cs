/*
 * Generic result window with no logic beyond its markup and left-button dragging; excluded from
 * coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Generic;

[ExcludeFromCodeCoverage]
public partial class ResultModal
{
    public ResultModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove runs only on a left press, the sole button it supports.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
