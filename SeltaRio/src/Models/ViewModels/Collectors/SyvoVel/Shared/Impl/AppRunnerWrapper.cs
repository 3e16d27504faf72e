using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Utility.Enums;
using System;
using System.Windows;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl
{
    /// <summary>
    /// Passes calls through to the static AppRunner so callers can depend on IAppRunner instead.
    /// </summary>
    public class AppRunnerWrapper : IAppRunner, IDisposable
    {
        public AppRunnerWrapper()
        {
            // Subscribing to a static event keeps this instance alive until Dispose unsubscribes
            // it.
            AppRunner.ApplicationExitRequested += OnApplicationExitRequested;
        }

        public event ApplicationExitEventHandler ApplicationExitRequested;

        /// <summary>
        /// Defaults return to the main menu and clear the file and folder list.
        /// </summary>
        public void ResetCollectorProcess(CollectorRunOutputOptions type = CollectorRunOutputOptions.None, 
            bool showMainMenu = true, bool clearFileAndFolderList = true)
        {
            AppRunner.ResetCollectorProcess(type, showMainMenu, clearFileAndFolderList);
        }

        /// <summary>
        /// Shutdown the application
        /// </summary>
        public void ShutdownApplication(ExitCodes exitCode, string postShutDownStart = null)
        {
            AppRunner.ShutdownApplication(exitCode, postShutDownStart);
        }

        /// <summary>
        /// Launches an error flyout
        /// </summary>
        public ErrorModalResult DisplayErrorMessage(string title, string body, bool displaySupportLink = false, 
            bool promptStopErrors = false)
        {
            return AppRunner.DisplayErrorMessage(title, body,displaySupportLink, promptStopErrors);
        }

        /// <summary>
        /// Launches a warning flyout
        /// </summary>
        public bool DisplayWarningMessage(string title, string body)
        {
            return AppRunner.DisplayWarningMessage(title, body);
        }

        /// <summary>
        /// Adds a window onto a stack of modal windows
        /// </summary>
        /// <param name="newWindow">The new window being added to the stack</param>
        public void AddWindowToStack(Window newWindow)
        {
            AppRunner.AddWindowToStack(newWindow);
        }

        /// <summary>
        /// Removes a window from the stack
        /// </summary>
        /// <param name="windowBeingClosed">The window being removed from the stack</param>
        public void RemoveWindowFromStack(Window windowBeingClosed)
        {
            AppRunner.RemoveWindowFromStack(windowBeingClosed);
        }

        /// <summary>
        /// Dispose implementation
        /// </summary>
        public void Dispose()
        {
            AppRunner.ApplicationExitRequested -= OnApplicationExitRequested;
        }

        /// <summary>
        /// Forwards AppRunner exit requests to this wrapper's subscribers; with none attached the
        /// request is dropped.
        /// </summary>
        private void OnApplicationExitRequested(ApplicationExitEventHandlerArgs args)
        {
            ApplicationExitRequested?.Invoke(args);
        }
    }
}
