/*
 * Loads the date range window's markup and lets the user drag the window with the left mouse
 * button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.DateRangeSelection
{
    public partial class DateRangeModal : Window
    {
        public DateRangeModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Filters to the left button, which DragMove needs held down.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
