using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SeltaRio.Controls.Base;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry;

namespace SeltaRio.Utility
{
    [ExcludeFromCodeCoverage]
    public class WindowInfo
    {
        public Window Window { get; set; }
        public string PreviousContext { get; set; }
    }

    /// <summary>
    /// Tracks open windows as a stack: only the top window is enabled, and each new window is owned
    /// by the one below it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WindowManager
    {
        private Stack<WindowInfo> _windowStack;
        private ITelemetryCollector _telemetry;
        private ITrace _trace;

        public WindowManager(ITelemetryCollector telemetry, ITrace trace)
        {
            _windowStack = new Stack<WindowInfo>();
            _telemetry = telemetry;
            _trace = trace;
        }

        public void AddWindowToStack(Window newWindow)
        {
            if (_windowStack == null)
            {
                return;
            }

            var info = new WindowInfo() { Window = newWindow };

            // WizardWindow subclasses do not change the telemetry context stage; other windows
            // enter a stage named after their title, or their type name without "Modal".
            if (!newWindow.GetType().IsSubclassOf(typeof(WizardWindow)))
            {
                info.PreviousContext = _telemetry.ContextStage;
                var title = !string.IsNullOrWhiteSpace(newWindow.Title) ? newWindow.Title : newWindow.GetType().Name.Replace("Modal", "");
                _telemetry.EnterContextStage(title);
            }

            Window currentWindow = GetCurrentlyActiveWindow();

            if (currentWindow != null)      // disable parent window that will be loosing the focus
            {
                // The parent is disabled before the new window is pushed, so only the top window
                // accepts input.
                currentWindow.IsEnabled = false;

                if (newWindow != currentWindow)
                {
                    try
                    {
                        // Setting Owner can throw, for example when the parent is not shown yet;
                        // the error is logged and the window still opens.
                        newWindow.Owner = currentWindow;     // Set the new window"s parent to the current active window
                    }
                    catch (Exception e)
                    {
                        _trace.Error("Error while displaying modal exception:" + e.ToString());
                    }
                }
            }

            newWindow.Activate();                           // Activate the new Window
            _windowStack.Push(info);                        // Add the current(new) window to the stack
        }

        public void RemoveWindowFromStack(Window windowBeingClosed)
        {
            if (_windowStack == null)
            {
                return;
            }

            Window currentWindow = GetCurrentlyActiveWindow();
            WindowInfo closingWindowInfo = null;

            // Only the top window is popped; closing any other window leaves the stack as it is
            // but still re-enables the top window.
            if (windowBeingClosed == currentWindow) // The window information whose close was requested can only be removed from the stack
            {
                closingWindowInfo = _windowStack.Pop();
            }

            currentWindow = GetCurrentlyActiveWindow(); // A new window that is currently active is now at the top of the stack after pop.

            if (currentWindow != null)
            {
                currentWindow.IsEnabled = true;     // Enable the window that is being displayed again after a child modal window is  closed
                currentWindow.Activate();
            }

            // The earlier telemetry stage is restored only for popped windows that recorded one.
            if (closingWindowInfo != null && !string.IsNullOrWhiteSpace(closingWindowInfo.PreviousContext))
            {
                _telemetry.EnterContextStage(closingWindowInfo.PreviousContext);
            }
        }

        public System.Windows.Window GetCurrentlyActiveWindow()
        {
            if (_windowStack == null || _windowStack.Count < 1)
            {
                return null;
            }

            return _windowStack.Peek().Window;
        }
    }
}
