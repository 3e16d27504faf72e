/*
 * Window lifecycle contract with one paired open and close call and no other members.
 */
namespace SeltaRio.Controllers.Windows.Interfaces
{
    public interface IWindowController
    {
        /// <summary>
        /// Loads window object
        /// </summary>
        void OpenWindow();

        /// <summary>
        /// Unloads and closes window
        /// </summary>
        void CloseWindow();
    }
}
