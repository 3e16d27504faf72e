/*
 * Keeps a stack of the application's open windows so that each newly shown window sits over the
 * one before it and is owned by it. AddWindowToStack moves the telemetry context stage to the new
 * window, disables the previous top window and pushes the new one. RemoveWindowFromStack pops only
 * the top entry, re-enables and activates the window beneath it and restores the stage saved for
 * the popped entry. Calls must pair in last-in, first-out order, because a window closed out of
 * order stays on the stack.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry;
using System.Collections.Generic;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using SeltaRio.Controls.Base;

namespace SeltaRio.Utility
{
    /// <summary>
    /// Manager to manage system windows in the collector app
    /// Manage base window on startup and all modal windows on top of base window
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WindowManager
    {
        /// <summary>
        /// Each entry holds a window and the telemetry stage that was current before it opened; the
        /// top entry is the one treated as current.
        /// </summary>
        private Stack<WindowInfo> _windowStack;
        private ITelemetryCollector _telemetry;
        private ITrace _trace;

        public WindowManager(ITelemetryCollector telemetry, ITrace trace)
        {
            _windowStack = new Stack<WindowInfo>();
            _telemetry = telemetry;
            _trace = trace;
        }

        /// <summary>
        /// Function to add new window to the window stack
        /// </summary>
        /// <param name="newWindow">Window that is being added to the stack</param>
        public void AddWindowToStack(Window newWindow)
        {
            if (_windowStack == null)
            {
                return;
            }

            WindowInfo newWindowInfo = new WindowInfo { Window = newWindow };

            // Skip processing for wizard windows
            if (!newWindow.GetType().IsSubclassOf(typeof(WizardWindow)))
            {
                // The stage is saved so that RemoveWindowFromStack can put it back. Wizard windows
                // save no stage, so closing one leaves the stage unchanged. IsSubclassOf is false
                // for WizardWindow itself, so only types derived from it are skipped.
                newWindowInfo.PreviousContext = _telemetry.ContextStage;

                // Use the window's title as its telemetry context
                // Remove "Modal" from the name of the window type for the default stage if a title isn't set
                string stageName = !string.IsNullOrWhiteSpace(newWindow.Title) ? newWindow.Title : newWindow.GetType().Name.Replace("Modal", "");

                // For example, an untitled window of type SettingsModal enters the stage Settings.
                _telemetry.EnterContextStage(stageName);
            }

            var currentWindow = GetCurrentlyActiveWindow();
            // Set the new window as the owner of the currentWindow we disable
            // for this to work the new window need to be opened with WindowStartupLocation="CenterOwner"
            if (currentWindow != null &&
                currentWindow.IsActive)
            {
                // take note of what window currently has focus and disable it
                currentWindow.IsEnabled = false;
                // A window cannot own itself, so the owner is set only for a different window. The
                // top window is disabled and used as owner only while it is active.
                if (newWindow != currentWindow)
                {
                    try
                    {
                        newWindow.Owner = currentWindow;
                    }
                    catch (Exception e)
                    {
                        // A failure to set the owner is only logged; the window is still activated
                        // and pushed.
                        _trace.Error("Error while displaying modal exception:" + e.ToString(), null);
                    }
                }
            }
            // activate the newly opened window
            newWindow.Activate();
            // add the newWindow to the stack
            _windowStack.Push(newWindowInfo);
        }

        /// <summary>
        /// Function to remove the current window from the stack
        /// </summary>
        /// <param name="windowBeingClosed">Window being closed whose reference is passed in order to check if the window being closed is the current window</param>
        public void RemoveWindowFromStack(Window windowBeingClosed)
        {
            if (_windowStack == null)
            {
                return;
            }

            var currentWindow = GetCurrentlyActiveWindow();
            WindowInfo poppedWindow = null;
            // Only the top window is popped. Closing any other window leaves the stack as it is,
            // but the top window is still re-enabled and activated below.
            if (windowBeingClosed == currentWindow)
            {
                poppedWindow = _windowStack.Pop();
            }

            // enable the window that now has focus and activate it
            currentWindow = GetCurrentlyActiveWindow();
            if (currentWindow != null)
            {
                // This undoes the disable applied in AddWindowToStack when this window was
                // covered.
                currentWindow.IsEnabled = true;
                currentWindow.Activate();
            }

            // Restore the previous telemetry context
            if (poppedWindow != null && !string.IsNullOrWhiteSpace(poppedWindow.PreviousContext))
            {
                _telemetry.EnterContextStage(poppedWindow.PreviousContext);
            }
        }

        /// <summary>
        /// Function to check which window is currently active.
        /// </summary>
        /// <returns>currently active (first) item in stack, returns null if stack is empty or is null.</returns>
        public Window GetCurrentlyActiveWindow()
        {
            if (_windowStack == null || _windowStack.Count() < 1)
            {
                return null;
            }
            // Returns the top of the stack, which need not be the window Windows currently reports
            // as active.
            return _windowStack.Peek().Window;
        }
    }
}
