/*
 * Controller that opens and closes a window.
 */
namespace SeltaRio.Controllers.Windows.Interfaces
{
    public interface IWindowController
    {
        void OpenWindow();

        void CloseWindow();
    }
}
