/*
 * Wraps a WPF Window together with its view model, mirroring Window's ShowDialog, Show and Close;
 * ShowDialog keeps the nullable bool result.
 */
using System.Windows;

using Window = System.Windows.Window;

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
