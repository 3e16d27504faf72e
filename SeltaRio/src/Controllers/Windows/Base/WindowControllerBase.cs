namespace SeltaRio.Controllers.Windows.Base
{
using SeltaRio.Controllers.Windows.Interfaces;
using System.Windows;

    /// <summary>
    /// Base controller for windows
    /// </summary>
    /// <typeparam name="TWindow">Window</typeparam>
    public class WindowControllerBase<TWindow> : IWindowController where TWindow : Window
    {
        /// <summary>
        /// Owned by the controller for its whole life; windows are hidden, never closed, here.
        /// </summary>
        protected TWindow _window;

        /// <summary>
        /// Controller Constructor
        /// </summary>
        /// <param name="window">Window</param>
        public WindowControllerBase(TWindow window)
        {
            _window = window;
        }

        /// <summary>
        /// Opens the specified window
        /// </summary>
        public virtual void OpenWindow()
        {
            // The window is pushed on the app stack before it is shown, and CloseWindow pops it
            // before hiding, so the stack tracks the visible windows.
            AppRunner.AddWindowToStack(_window);
            _window.Show();
        }

        /// <summary>
        /// Closes the specified window
        /// </summary>
        public virtual void CloseWindow()
        {
            AppRunner.RemoveWindowFromStack(_window);
            _window.Hide();
        }
    }

    /// <summary>
    /// Base controller for windows
    /// </summary>
    /// <typeparam name="TWindow">Window</typeparam>
    /// <typeparam name="TService">Service</typeparam>
    public class WindowControllerBase<TWindow, TService> : WindowControllerBase<TWindow> where TWindow : Window
    {
        /// <summary>
        /// Left for derived constructors to assign, usually after base setup, because services take
        /// the controller itself.
        /// </summary>
        protected TService _service;

        /// <summary>
        /// Controller Constructor
        /// </summary>
        /// <param name="window"></param>
        public WindowControllerBase(TWindow window) : base(window)
        {
        }
    }
}
