using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Base
{
    public class WizardWindow : Window
    {
        //Used to drag the whole window by mouse down on it
        public WizardWindow()
        {
            // Lets the window be dragged by any part of its surface, since the wizard is moved by
            // this handler.
            MouseDown += Window_MouseDown;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ( e.ChangedButton == MouseButton.Left )
            {
                // DragMove requires the left button to be pressed, so other buttons are filtered
                // out first.
                DragMove();
            }
        }
    }
}
