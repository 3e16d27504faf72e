/*
 * Loads the window's markup, makes it draggable with the left mouse button, and offers a helper
 * that writes text into a given text block through the AddTextWithLinks extension.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Utility;
using System.Windows.Controls;

namespace SeltaRio.Controls.Modals.QuitModals
{
    public partial class ImminentCollectorExpirationModal : Window
    {
        public ImminentCollectorExpirationModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }
        public void AddHyperlinkText(ref TextBlock control, string text)
        {
            // Old content is cleared even for null or empty text, and in that case the block's
            // visibility stays as it was.
            control.Text = "";
            if (!string.IsNullOrEmpty(text))
            {
                control.Visibility = Visibility.Visible;
                control.AddTextWithLinks(text);
            }
         }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
