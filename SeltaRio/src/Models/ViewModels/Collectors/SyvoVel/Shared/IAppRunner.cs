/*
 * Application-level services shared by the wizard: resetting the collection process, shutting down
 * with an exit code and an optional postShutDownStart string, showing error and warning messages,
 * and tracking open windows on a stack. Listeners subscribe to ApplicationExitRequested, and the
 * runner is disposable.
 */
using SeltaRio.Models.MessageDisplaySettings.Builders;
using SeltaRio.Models.MessageDisplaySettings.Builders.Fluent;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Resources.LocalizableStrings;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.LoginCredentials;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun;
using SeltaRio.Services.Collectors.SyvoVel;
using DotNetPLog;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.RemoteServerConnection;
using SeltaRio.Services.Windows.Shared;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.ViewModels.Windows.Outro;
using SeltaRio.Controls.Impl.ModalWindows.ErrorModal;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    public interface IAppRunner : IDisposable
    {
        event ApplicationExitEventHandler ApplicationExitRequested;

        /// <summary>
        /// By default a reset uses no output option, shows the main menu and clears the file and
        /// folder list.
        /// </summary>
        void ResetCollectorProcess(CollectorRunOutputOptions type = CollectorRunOutputOptions.None, bool showMainMenu = true,bool clearFileAndFolderList = true);

        void ShutdownApplication(ExitCodes exitCode, string postShutDownStart = null);

        /// <summary>
        /// Returns an ErrorModalResult; the support link and the prompt to stop errors stay off
        /// unless asked for.
        /// </summary>
        ErrorModalResult DisplayErrorMessage(string title, string body, bool displaySupportLink = false,
            bool promptStopErrors = false);

        bool DisplayWarningMessage(string title, string body);

        void AddWindowToStack(Window newWindow);
        void RemoveWindowFromStack(Window windowBeingClosed);
    }
}
