/*
 * Wraps the static AppRunner behind the IAppRunner interface, so view models can take it as a
 * dependency. Every method forwards its arguments unchanged, except the test-flag check, which
 * reads the parsed command-line flags directly. The static exit-request event is relayed through
 * an instance event from construction until Dispose.
 */
using SeltaRio.Helper;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SeltaRio.SyvoVel.Shared.Impl
{
    public class AppRunnerWrapper : IAppRunner
    {
        public event ApplicationExitEventHandler ApplicationExitRequested;

        public AppRunnerWrapper()
        {
            // A static event keeps this instance reachable for as long as the subscription lasts,
            // so Dispose must run to release it.
            AppRunner.ApplicationExitRequested += OnApplicationExitRequested;
        }

        public void ResetCollectorProcess(CollectorRunOutputOptions type = CollectorRunOutputOptions.None, bool showMainMenu = true, bool clearFileAndFolderList = true)
        {
            AppRunner.ResetCollectorProcess(type, showMainMenu, clearFileAndFolderList);
        }

        public void ShutdownApplication(ExitCodes exitCode, string postShutDownStart = null)
        {
            AppRunner.ShutdownApplication(exitCode, postShutDownStart);
        }

        public ErrorModalResult DisplayErrorMessage(string title, string body, bool displaySupportLink = false, bool promptStopErrors = false)
        {
            return AppRunner.DisplayErrorMessage(title, body, displaySupportLink, promptStopErrors);
        }

        public bool DisplayWarningMessage(string title, string body)
        {
            return AppRunner.DisplayWarningMessage(title, body);
        }

        /// <summary>
        /// Callers pair this with RemoveWindowFromStack around a modal's ShowDialog, as the connect
        /// dialog does.
        /// </summary>
        public void AddWindowToStack(Window newWindow)
        {
            AppRunner.AddWindowToStack(newWindow);
        }

        public void RemoveWindowFromStack(Window windowBeingClosed)
        {
            AppRunner.RemoveWindowFromStack(windowBeingClosed);
        }

        public void ChangeTab(MainMenuButtonTab tab)
        {
            AppRunner.ChangeTab(tab);
        }

        public void Dispose()
        {
            AppRunner.ApplicationExitRequested -= OnApplicationExitRequested;
        }

        /// <summary>
        /// Handlers on this instance receive the same args the static event sent.
        /// </summary>
        private void OnApplicationExitRequested(ApplicationExitEventHandlerArgs args)
        {
            ApplicationExitRequested?.Invoke(args);
        }

        public void CollectionDone(ProgressStatus status, string param = "")
        {
            AppRunner.CollectionDone(status, param);
        }

        public void UpdateTabsStatus(List<MainMenuButtonTab> tabs, ButtonTabStatus status)
        {
            AppRunner.UpdateTabsStatus(tabs, status);
        }

        public bool IsFeatureToggleEnabled(string featureToggle)
        {
            return AppRunner.IsFeatureToggleEnabled(featureToggle);
        }

        /// <summary>
        /// True only if the name is among the test flags parsed from the command line; AppRunner is
        /// not consulted.
        /// </summary>
        public bool IsTestFlagEnabled(string testFlagName)
        {
            return CommandLineArgsHelper.TestFlags.Contains(testFlagName);
        }

        public bool IsAnonymizeEnabled()
        {
            return AppRunner.IsAnonymizeEnabled();
        }
    }
}
