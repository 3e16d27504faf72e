/*
 * Application-level runner. It resets or shuts down collector runs, shows error and warning
 * dialogs, tracks open windows, drives the main-menu tabs and answers feature-toggle, test-flag
 * and anonymize checks. Its owner disposes it.
 */
using System;
using System.Windows;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Utility.Enums;

namespace SeltaRio.SyvoVel.Shared
{
    public interface IAppRunner : IDisposable
    {
        event ApplicationExitEventHandler ApplicationExitRequested;
        /// <summary>
        /// By default the reset uses no run output option, returns to the main menu and clears the
        /// file and folder list. Pass false to keep either of the last two.
        /// </summary>
        void ResetCollectorProcess(CollectorRunOutputOptions type = CollectorRunOutputOptions.None, bool showMainMenu = true, bool clearFileAndFolderList = true);
        void ShutdownApplication(ExitCodes exitCode, string postShutDownStart = null);

        /// <summary>
        /// displaySupportLink and promptStopErrors both default to false, so a call with only a
        /// title and body shows the bare message.
        /// </summary>
        ErrorModalResult DisplayErrorMessage(string title, string body, bool displaySupportLink = false, bool promptStopErrors = false);
        bool DisplayWarningMessage(string title, string body);



        void AddWindowToStack(Window newWindow);
        void RemoveWindowFromStack(Window windowBeingClosed);

        void ChangeTab(MainMenuButtonTab tab);
        void CollectionDone(ProgressStatus status, string param = "");
        void UpdateTabsStatus(System.Collections.Generic.List<MainMenuButtonTab> tabs, ButtonTabStatus status);

        bool IsFeatureToggleEnabled(string featureToggle);
        bool IsTestFlagEnabled(string testFlagName);
        bool IsAnonymizeEnabled();
    }
}
