/*
 * Loads the warning window's markup and lets the user reposition the window by dragging with the
 * left mouse button.
 */
using System.Windows;
using System.Windows.Input;


namespace SeltaRio.Controls.Modals.WarningFacility
{
    public partial class WarningFacilityDisplayModal : Window
    {
        public WarningFacilityDisplayModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }


        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button down, so presses of other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
        #endregion
    }
}
