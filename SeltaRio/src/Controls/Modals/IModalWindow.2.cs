/*
 * Modal window with its view model, its Window, and dialog or modeless display.
 */
using System.Windows;

namespace SeltaRio.Controls.Modals
{
    public interface IModalWindow
    {
        IModalViewModel ViewModel { get; }
        Window Window { get; }

        bool? ShowDialog();
        void Show();
        void Close();
    }
}
