/*
 * Window that only loads its markup and lets the left mouse button drag it; code coverage tools
 * skip it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.SupportBundle;

[ExcludeFromCodeCoverage]
public partial class SupportBundleResultModal
{
    public SupportBundleResultModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only a left press reaches DragMove, which requires that button to be down.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
