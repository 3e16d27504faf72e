/*
 * Loads the window's markup and hooks its MouseDown event, so a left-button drag anywhere on the
 * window moves it.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.QuitModals
{
    public partial class ExpiredOrObsoleteCollectorModal : Window
    {
        public ExpiredOrObsoleteCollectorModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press that a child control has already marked handled does not reach this handler,
            // so it starts no drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
