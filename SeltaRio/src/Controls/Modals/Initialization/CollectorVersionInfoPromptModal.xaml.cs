/*
 * Prompt window that loads its markup and can be dragged with the left mouse button; code coverage
 * tools skip it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Initialization;

[ExcludeFromCodeCoverage]
public partial class CollectorVersionInfoPromptModal
{
    public CollectorVersionInfoPromptModal()
    {
        InitializeComponent();
        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Other buttons fall through because DragMove requires the left button pressed.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
