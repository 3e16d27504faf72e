/*
 * A draggable window for reporting invalid Kubernetes configuration files; a left-button press
 * anywhere in it starts a window drag.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Kubernetes
{
    [ExcludeFromCodeCoverage]
    public partial class KubernetesInvalidConfigFilesModal : Window
    {
        public KubernetesInvalidConfigFilesModal()
        {
            InitializeComponent();

            MouseDown += Window_MouseDown;
        }

        /// <summary>
        /// DragMove throws unless the left button is down, so only left-button presses start it and
        /// other buttons are ignored.
        /// </summary>
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}
