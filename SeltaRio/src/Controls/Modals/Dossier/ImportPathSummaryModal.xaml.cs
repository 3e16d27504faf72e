/*
 * Summary window that only loads its markup and can be dragged with the left mouse button; code
 * coverage tools skip it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Dossier;

[ExcludeFromCodeCoverage]
public partial class ImportPathSummaryModal
{
    public ImportPathSummaryModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only a left press calls DragMove, which fails without that button held.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
