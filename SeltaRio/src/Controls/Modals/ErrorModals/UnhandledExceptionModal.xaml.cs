/*
 * Loads the window's markup and makes the window movable by dragging it with the left mouse
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ErrorModals
{
    public partial class UnhandledExceptionModal : Window
    {
        public UnhandledExceptionModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove blocks until the button is released and only then returns.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
