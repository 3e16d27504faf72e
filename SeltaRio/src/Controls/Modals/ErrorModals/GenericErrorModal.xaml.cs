/*
 * Loads the error window's markup, makes it draggable with the left mouse button, and offers a
 * helper that writes text into a given text block through the AddTextWithLinks extension.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeltaRio.Utility;

namespace SeltaRio.Controls.Modals.ErrorModals
{
    public partial class GenericErrorModal : Window
    {
        public GenericErrorModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }
        public void AddHyperlinkText(ref TextBlock control, string text)
        {
            // Clearing comes first, so null or empty text leaves the block blank with its
            // visibility unchanged.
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
