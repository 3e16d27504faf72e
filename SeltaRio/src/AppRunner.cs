/*
 * Static hub of the WPF collector UI. It holds the one target manager, the collection session, the
 * trace and telemetry objects and the window controllers, and it moves the user through the
 * welcome, introduction, main menu and collection phases. Startup runs InitializeApplication,
 * directly or through the argument overloads, and that creates the target manager; methods that
 * use _targetManager do not check it for null, so that step must come first. A run starts through
 * BeginCollection or StartUpload, sets IsCollecting, and ends in CollectionDone, which goes on to
 * the next page or back to the main menu. ShutdownApplication handles every exit, including
 * stopping an active run and starting an upgrade executable.
 */
using DotNetPLog;
using SeltaRio;
using SeltaRio.Controllers;
using SeltaRio.Controllers.Modals.ErrorControllers;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Controllers.Windows;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Models;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Properties;
using SeltaRio.Utility;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Next;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.Collector.Telemetry.Contracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SeltaRio
{
    /// <summary>
    /// All members are static, so this state lives for the whole process. Code on other threads
    /// reaches the UI through Invoke or BeginInvoke.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static class AppRunner
    {
        /// <summary>
        /// Phase controllers. The welcome and introduction controllers are closed and set to null
        /// when the next phase opens. The stop-collector controller is cleared as soon as its
        /// prompt returns. The main menu controller stays once it is created, and
        /// IsHelpTabAvailable and the error dialogs' help button test for it.
        /// </summary>
        private static WelcomeController _welcomeController;
        private static IntroductionController _introductionController;
        private static MainMenuController _mainMenuController;
        /// <summary>
        /// A new one is created each time a run is cancelled. CollectionDone and the cancelled-run
        /// exit code close it.
        /// </summary>
        private static PleaseWaitControlller _pleaseWaitController;
        private static StopCollectorController _stopCollectorController;

        /// <summary>
        /// Set once by the two-argument InitializeTargetManager; later calls keep the first
        /// instance. MetaConfiguration reads through it, so that property is null until this field
        /// is set.
        /// </summary>
        private static TargetManager _targetManager;
        /// <summary>
        /// Created in InitializeApplication only if it is not already set, so repeated
        /// initialisation reuses the same session.
        /// </summary>
        private static ICollectorSession _collectorSession;
        private static GartaTro.Collector.Telemetry.ITelemetryCollector _telemetryCollector;

        /// <summary>
        /// Returns the single instance held by the generic singleton base instead of creating a new
        /// helper.
        /// </summary>
        private static CollectionTypeHelper CollectionTypeInstance => Utility.Enums.SingeltonBase<CollectionTypeHelper>.Instance;

        /// <summary>
        /// Null until the target manager exists. Telemetry, the feature toggles and the session all
        /// read it, and each treats null as its own default case.
        /// </summary>
        public static IMetaConfiguration MetaConfiguration => _targetManager?.MetaConfiguration;

        /// <summary>
        /// The collection session the newer flows gather through: made once, in
        /// InitializeApplication, from the metafile's configuration, the trace and the telemetry
        /// collector; it finds the asset types and consumers by their assemblies.
        /// </summary>
        public static ICollectorSession CollectorSession => _collectorSession;

        private static GartaTro.Collector.Common.Interfaces.ITrace _rootTrace;
        /// <summary>
        /// Fetched from the logging library on first read and cached. Both the UI trace and the
        /// telemetry collectors write through it.
        /// </summary>
        private static GartaTro.Collector.Common.Interfaces.ITrace RootTrace => _rootTrace ?? (_rootTrace = DotNetPLog.PLogLogging.GetTrace());

        private static GartaTro.Collector.Common.Interfaces.ITrace _trace;
        /// <summary>
        /// Wraps the root trace in a context logger tagged "UI", so UI log lines are marked apart
        /// from other sources. It is created on first use.
        /// </summary>
        public static GartaTro.Collector.Common.Interfaces.ITrace Trace => _trace ?? (_trace = new GartaTro.Collector.Common.Trace.ContextLogger(RootTrace, "UI"));

        /// <summary>
        /// Builds the telemetry collector on first read and caches it. Product type, environment
        /// and user come from the metafile configuration, and a missing configuration falls into
        /// the unregistered and DEV defaults. Because the result is cached, a collector built
        /// before the target manager has loaded the configuration keeps those defaults for the rest
        /// of the process.
        /// </summary>
        public static GartaTro.Collector.Telemetry.ITelemetryCollector Telemetry
        {
            get
            {
                if (_telemetryCollector != null) { return _telemetryCollector; }

                var configuration = MetaConfiguration;
                // With a null configuration both ?? fallbacks give true, so isPE is true and
                // isNewSE is false. isNewSE is true only for a registered user whose configuration
                // has no managed first name.
                var isNewSE = !(configuration?.IsUnregisteredUser ?? true) && string.IsNullOrEmpty(configuration?.ManagedFirstName);
                var isPE = configuration?.IsUnregisteredUser ?? true;
                var isManaged = !isPE && !isNewSE;

                // Example: a registered user with a non-empty ManagedFirstName gives isPE false
                // and isNewSE false, so isManaged is true and the product is "Standard (Managed)".
                // The same user with an empty ManagedFirstName gives "Standard", and an
                // unregistered user gives "PE".
                var productType = isPE ? "PE" : isManaged ? "Standard (Managed)" : "Standard";
                // The environment comes from substrings of AppUrl: "-dev." is tested first, then
                // "-uat.", and anything else is PROD. A null configuration counts as DEV.
                var environment = (configuration?.AppUrl.Contains("-dev.") ?? true) ? "DEV" : (configuration.AppUrl.Contains("-uat.") ? "UAT" : "PROD");
                // A user name is sent only for registered users. It is built from the company,
                // first and last display names, each wrapped in asterisks, as in *C*F*L*.
                // Unregistered users and a missing configuration send null.
                string userName = configuration?.IsUnregisteredUser ?? true ? null : $"*{configuration?.UserDisplayCompany}*{configuration?.UserDisplayFirstName}*{configuration?.UserDisplayLastName}*";

                var context = new TelemetryContext("GartaTro Collector", productType, environment, userName, configuration?.CollectorId);

                // With no configuration, or no TelemetryConnectionString custom setting, events go
                // only to the trace log.
                if (configuration == null || !configuration.CustomSettings.TryGetValue("TelemetryConnectionString", out string keyString))
                {
                    _telemetryCollector = new TraceTelemetryCollector(context, RootTrace);
                }
                else
                {
                    try
                    {
                        // The setting holds base64-encoded UTF-8 text. It is decoded and copied
                        // one character at a time into a SecureString, which is then handed to the
                        // AppInsightsTelemetryCollector.
                        var keyRaw = Encoding.UTF8.GetString(Convert.FromBase64String(keyString));
                        var key = keyRaw?.Aggregate(new SecureString(), (ss, c) =>
                        {
                            ss.AppendChar(c);
                            return ss;
                        });
                        _telemetryCollector = new AppInsightsTelemetryCollector(context, key, RootTrace);
                    }
                    catch (Exception ex)
                    {
                        // Bad base64 or a failing constructor is logged, and the code falls back
                        // to the trace-only collector, so a bad key still leaves the property with
                        // a collector to return.
                        Trace.Error("Failed to create telemetry collector", ex);

                        _telemetryCollector = new TraceTelemetryCollector(context, RootTrace);
                    }
                }

                // Applies the saved opt-in setting to the new collector. TelemetryEnabled's getter
                // only reads settings, so this does not call back into this property.
                if (TelemetryEnabled) { _telemetryCollector.Enable(); } else { _telemetryCollector.Disable(); }

                return _telemetryCollector;
            }
        }

        private static Utility.WindowManager _windowManager;
        /// <summary>
        /// Built on first use with the telemetry and trace objects. Reading it therefore also
        /// creates the telemetry collector if that does not exist yet.
        /// </summary>
        public static Utility.WindowManager WindowManager => _windowManager ?? (_windowManager = new Utility.WindowManager(Telemetry, Trace));

        public static List<CollectionType> EnableCollectionType { get; set; }

        /// <summary>
        /// The setter switches the live collector on or off first, and reading Telemetry creates
        /// that collector if needed. It then saves the choice to user settings.
        /// </summary>
        public static bool TelemetryEnabled
        {
            get { return Properties.Settings.Default.CustomerExperienceImprovement; }
            set
            {
                if (value) { Telemetry?.Enable(); } else { Telemetry?.Disable(); }

                Properties.Settings.Default.CustomerExperienceImprovement = value;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// These are read from persisted user settings on every access, so they change as soon as
        /// the saved settings change.
        /// </summary>
        public static bool EulaAccepted => Properties.Settings.Default.EulaAccepted;
        public static bool EulaPEAccepted => Properties.Settings.Default.EulaPEAccepted;
        public static bool IdentityConfirm => Properties.Settings.Default.IdentityAccepted;
        public static bool TelemetryAccepted => Properties.Settings.Default.TelemetryAccepted;
        public static SoftwareUpdateManager.SoftwareUpdateStatus SoftwareUpdate { get; set; }

        /// <summary>
        /// Set true when a package, upload or upload-kit run starts. While it is true,
        /// ShutdownApplication asks the user before stopping the run.
        /// </summary>
        public static bool IsCollecting { get; set; }

        /// <summary>
        /// Any non-empty text makes CancelCollectorProcessWithError show an error dialog, after
        /// which it is reset to an empty string.
        /// </summary>
        public static String CollectionError { get; set; }

        /// <summary>
        /// Raised by ShutdownApplication before it closes anything. A handler that sets
        /// IsEventHandled without DidUserConfirmCancellation vetoes the exit.
        /// </summary>
        public static event ApplicationExitEventHandler ApplicationExitRequested;
        public static CollectorSettings Settings { get; set; }

        private static App _app;
        public static DateTime StartTime { get; set; }

        /// <summary>
        /// Web service state. SetWebServiceFailedMessages sets the failure flag, the title and the
        /// body together.
        /// </summary>
        public static bool WebServiceConnected { get; set; } = false;
        public static bool WebServiceFailed { get; set; } = false;
        public static string WebServiceFailedMsgTitle { get; set; } = string.Empty;
        public static string WebServiceFailedMsgBody { get; set; } = string.Empty;

        /// <summary>
        /// Null means the process got no arguments. Otherwise it holds the space-joined argument
        /// text that is logged at startup.
        /// </summary>
        private static string _commandLineArgs = null;

        /// <summary>
        /// Reset to false before each stop prompt and set true only when the user confirms, so it
        /// records the outcome of the latest prompt.
        /// </summary>
        public static bool CollectorRunCancelledByUser { get; set; } = false;

        /// <summary>
        /// Disk view models keyed by native integer. ResetCollectorSettings clears it back to null.
        /// </summary>
        public static Dictionary<nint, DiskViewModel> DisksViaConfig { get; set; } = null;


        /// <summary>
        /// True once the main menu has been created. That controller is never cleared in this
        /// class, so the value stays true afterwards.
        /// </summary>
        public static bool IsHelpTabAvailable
        {
            get { return _mainMenuController != null; }
        }

        /// <summary>
        /// Null event args, or a null Args array, are treated as an empty argument list.
        /// </summary>
        public static void InitializeApplication(StartupEventArgs e)
        {
            if (e != null && e.Args != null)
            {
                InitializeApplicationWithArgs(e.Args);
            }
            else
            {
                InitializeApplicationWithArgs(new string[] { });
            }
        }

        /// <summary>
        /// Order matters. Arguments are recorded and parsed before the location checks, and both
        /// happen before the main initialisation, which reads the parsed test flags and options.
        /// </summary>
        public static void InitializeApplicationWithArgs(string[] args)
        {
            SetCommandLineArgs(args);
            CommandLineArgsHelper.ParseArgs(args);
            CollectorLocationChecks();

            InitializeApplication();
        }

        /// <summary>
        /// For an empty array the field stays null, and InitializeApplication uses that to log a
        /// no-arguments message.
        /// </summary>
        private static void SetCommandLineArgs(string[] args)
        {
            /*
             * This is so the UI will know if the Collector was run with command line arguments. 
             * If so, it will write the output to the log.
             */
            if (args.Length == 0)
            {
                return;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                // This flag avoids a leading space: the arguments ["-x", "y"] give "Command line
                // arguments: -x y".
                bool first = true;
                sb.Append("Command line arguments: ");

                foreach (var arg in args)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append(" ");
                    }
                    sb.Append(arg);
                }

                _commandLineArgs = sb.ToString();
            }
        }

        public static void InitializeTargetManager(string applicationName, string applicationVersion)
        {
            if (_targetManager != null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(applicationName))
            {
                applicationName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }

            if (string.IsNullOrWhiteSpace(applicationVersion))
            {
                applicationVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            // The static factory builds the manager with the root trace. From here on,
            // MetaConfiguration and everything derived from it are available.
            _targetManager = TargetManager.InitializeTargetManager(applicationName, applicationVersion, RootTrace);
        }

        /// <summary>
        /// Main startup sequence. The target manager must come first, because the session is built
        /// from MetaConfiguration and from the telemetry collector, which reads MetaConfiguration
        /// on first use.
        /// </summary>
        public static void InitializeApplication()
        {
            // The cast expects the running application to be App. Invoke, BeginInvoke and shutdown
            // all use this reference.
            _app = (App)Application.Current;
            InitializeTargetManager(null, null);

            // Each call replaces any earlier settings object with a fresh one.
            Settings = new CollectorSettings();
            _collectorSession = _collectorSession ?? new GartaTro.Collector.Next.Session.CollectorSession(MetaConfiguration, RootTrace, null, Telemetry);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Test flags parsed from the command line are passed to the target manager before any
            // phase starts.
            foreach (var flag in CommandLineArgsHelper.TestFlags)
            {
                _targetManager.SetTestFlag(flag);
            }

            // if _commandLineArgs is null, then no arguments where specified
            if (_commandLineArgs == null)
            {
                Trace.Info("The collector was run without any command line arguments.");
            }
            else
            {
                Trace.Info(_commandLineArgs);
            }
            // Strings are loaded before the language override is applied.
            Strings.Initialize();
            LanguageHelper.SetOverrideLanguage();

            // Detect if "Saved Configuration" is available
            Settings.SavedConfigDetected = (_targetManager.ReadPreviousConfigFile(CommandLineArgsHelper.Options.HasFlag(CommandLineOptions.RunFromSavedConfigFile)) != null);
            // Reads the settings singleton so it is loaded now. The value is discarded.
            _ = Properties.Settings.Default;
        }

        /// <summary>
        /// Used in situations when the Trace Session Object in the UI process needs to communicate with the TargetManager/Logger process.
        /// </summary>
        /// <param name="value">true to enable anonymize, false to disable</param>
        public static void SetAnonymize(bool value)
        {
            _targetManager.SetAnonymize(value);
        }

        /// <summary>
        /// Used in situations when the Trace Session Object in the UI process needs to communicate with the TargetManager/Logger process, please try to use this before calling this method so won't end up in deadlocks between threads.
        /// </summary>
        /// <returns>True if anonymization is enabled, false otherwise</returns>
        public static bool IsAnonymizeEnabled()
        {
            return _targetManager.GetAnonymize();
        }

        /// <summary>
        /// Sends two test flags: "perf" and the whole-day count of the duration. For example, 36
        /// hours gives performanceDuration=1, because TimeSpan.Days drops the partial day.
        /// </summary>
        public static void SetPerfFlag(TimeSpan duration)
        {
            _targetManager.SetTestFlag("perf");
            _targetManager.SetTestFlag(String.Format("performanceDuration={0}", duration.Days));
        }

        /// <summary>
        /// Sends the same two flags, but passes the duration text through unchanged, with no
        /// parsing or rounding.
        /// </summary>
        public static void SetPerfFlagPure(string duration)
        {
            _targetManager.SetTestFlag("perf");
            _targetManager.SetTestFlag("performanceDuration=" + duration);
        }

        /// <summary>
        /// Runs before the main initialisation. Each check can show an error dialog, and the first
        /// two can ask the application to shut down.
        /// </summary>
        private static void CollectorLocationChecks()
        {
            CheckCurrentDirectory();
            CheckWrittingCapabilities();
            CheckAppDataFolder();
        }

        private static void CheckCurrentDirectory()
        {
            // This is an exact, case-insensitive comparison of the path string.
            if (string.Equals(Environment.CurrentDirectory, @"C:\Windows\System32", StringComparison.OrdinalIgnoreCase))
            {
                // When started from the Windows system folder, the user is asked for a working
                // directory, and the folder dialog starts in the personal documents folder.
                DisplayErrorMessage("Unable to run properly", "Please select a working directory...");

                string path = UtilityHelper.OpenFolderDialog(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

                // A cancelled dialog or a path that does not exist ends the application.
                if (Directory.Exists(path))
                {
                    Environment.CurrentDirectory = path;
                }
                else
                {
                    DisplayErrorMessage("Invalid", "Invalid path. Closing application...");
                    ((App)Application.Current).Shutdown(0);
                }
            }
        }

        /// <summary>
        /// Tests that the current directory is writable by creating and deleting temp.txt. An
        /// exception in either step ends the application.
        /// </summary>
        private static void CheckWrittingCapabilities()
        {
            try
            {
                File.Create(Environment.CurrentDirectory + @"\temp.txt").Close();
                File.Delete(Environment.CurrentDirectory + @"\temp.txt");
            }
            catch
            {
                DisplayErrorMessage("Invalid", "Path not writable. Closing application...");
                ((App)Application.Current).Shutdown(0);
            }
        }

        private static void CheckAppDataFolder()
        {
            // Creates the application data folder if it is missing. CreateDirectory also builds
            // any missing parent folders.
            string append = Utility.Classes.AppSettings.InfoSettings.APP_FOLDER_LOCATION;

            if (!Directory.Exists(append))
            {
                Directory.CreateDirectory(append);
            }
        }

        /// <summary>
        /// Decides whether the introduction screens are needed or the user can go straight to the
        /// main menu.
        /// </summary>
        public static void ProceedToIntroductionPhase()
        {
            if (_welcomeController != null)
            {
                _welcomeController.CloseWindow();
                _welcomeController = null;
            }

            InitializeTargetManager();

            // The stored value is turned into text and parsed as the update status enum. Anything
            // that does not parse becomes NotSpecified.
            if (!Enum.TryParse(Properties.Settings.Default.SoftwareUpdateEnabled.ToString(), out SoftwareUpdateManager.SoftwareUpdateStatus status))
            {
                SoftwareUpdate = SoftwareUpdateManager.SoftwareUpdateStatus.NotSpecified;
            }
            else
            {
                SoftwareUpdate = status;
            }

            bool isUnregisteredUser = MetaFileHelper.IsUnregisteredUser;

            // newVersion is true when a metafile exists and either the update choice was never
            // made, or telemetry consent is missing while the telemetry feature toggle is on.
            bool newVersion = MetaFileHelper.MetaFileDetected && (SoftwareUpdate == SoftwareUpdateManager.SoftwareUpdateStatus.NotSpecified || (!TelemetryAccepted && AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI")));

            // canContinue means the introduction must be shown. Example: with the EULA accepted,
            // identity confirmed, the update status set and telemetry accepted, it is false and
            // the user goes straight to the main menu.
            bool canContinue = (!EulaAccepted || (MetaFileHelper.MetaFileDetected && !IdentityConfirm)) || newVersion;

            if (isUnregisteredUser)
            {
                // For unregistered users this replaces the rule above: only the PE EULA and
                // newVersion count.
                canContinue = !EulaPEAccepted || newVersion;
            }

            if (canContinue)
            {
                _introductionController = new IntroductionController();
                _introductionController.OpenWindow();
            }
            else
            {
                ProceedToMainMenu();
            }
        }

        /// <summary>
        /// Closes the introduction, runs target manager initialisation again with the parsed
        /// options, clears the output option and opens a new main menu controller. In automatic
        /// mode the collection type choice is hidden.
        /// </summary>
        public static void ProceedToMainMenu()
        {
            Telemetry.EnterContext("MainMenu");

            if (_introductionController != null)
            {
                _introductionController.CloseWindow();
                _introductionController = null;
            }

            // Both phase methods call this, so a path through the introduction calls it a second
            // time here.
            InitializeTargetManager();

            Settings.OutputOption = CollectorRunOutputOptions.None;

            _mainMenuController = new MainMenuController();

            if (Settings.CollectorMode == CollectorMode.Automatic)
            {
                _mainMenuController.HideCollectionType();
            }

            _mainMenuController.OpenWindow();
        }

        /// <summary>
        /// Passes the parsed options and the WMI and SSH target file paths to the existing manager.
        /// Unlike the two-argument overload, it creates nothing and has no guard against repeated
        /// calls.
        /// </summary>
        public static void InitializeTargetManager()
        {
            Trace.Info("Initializing Target Manager.");
            _targetManager.InitializeTargetManager(CommandLineArgsHelper.Options, CommandLineArgsHelper.WmiTargetsFile, CommandLineArgsHelper.SshTargetsFile);
        }

        /// <summary>
        /// Returns false when an event handler or the user keeps the application running. Otherwise
        /// it stops the target manager, shuts WPF down and returns true. postShutDownStart is
        /// started only on an upgrade exit.
        /// </summary>
        public static bool ShutdownApplication(ExitCodes exitCode, string postShutDownStart = null)
        {
            Telemetry.EnterContext("ShutdownApplication", new Dictionary<string, string>
            {
                { "ExitCode", exitCode.ToString() },
                { "PostShutDownStart", postShutDownStart }
            });

            // Exit-specific work happens first: some codes open the web portal, a cancelled run
            // closes the please-wait modal, an unhandled exception requests shutdown with code 1,
            // and an upgrade stops the manager thread. Codes not listed do nothing here.
            switch (exitCode)
            {
                case ExitCodes.IDENTITY_NOT_CONFIRMED:
                case ExitCodes.EXPIRED_OR_OBSOLETE_COLLECTOR:
                case ExitCodes.IMMINENT_COLLECTOR_EXPIRATION:
                    MetaFileHelper.LaunchWebPortal();
                    break;
                case ExitCodes.COLLECTOR_RUN_CANCELLED:
                    if (_pleaseWaitController != null)
                    {
                        _pleaseWaitController.CloseModal();
                    }
                    break;
                case ExitCodes.UNHANDLED_EXCEPTION:
                    _app.Shutdown(1);
                    break;
                case ExitCodes.UPGRADE_COLLECTOR_VERSION:
                    _targetManager.ShutdownThread();
                    break;
                case ExitCodes.APP_CLOSED:
                case ExitCodes.EULA_DECLINED:
                    break;
            }

            var args = new ApplicationExitEventHandlerArgs { ExitCode = exitCode };

            ApplicationExitRequested?.Invoke(args);

            // A veto returns before any shutdown step runs, but the exit-code actions above have
            // already happened.
            if (args.IsEventHandled && !args.DidUserConfirmCancellation)
            {
                Trace.Info("User changed his mind on closing the application.");
                return false;
            }

            // During a run the user must confirm. Declining returns false, and the run continues.
            if (IsCollecting)
            {
                Trace.Info("User attempting to close application while Collector Run in progress.");
                CollectorRunCancelledByUser = false;
                var stopCollectorController = new StopCollectorController(exitCode);
                Trace.Info("Prompting user to quit application or continue running the Collector (i.e. the user clicked 'Cancel').");
                bool result = stopCollectorController.ShowWarning();

                if (result == false)
                {
                    Trace.Info("User decided to continue the Collector Run.");
                    return false;
                }
                else
                {
                    Trace.Info("User decided to quit the application.");
                    CollectorRunCancelledByUser = true;

                    // The cancel path depends on the run type. SyvoVel cancels the whole
                    // run, upload options cancel the upload, and anything else cancels package
                    // creation.
                    if (Settings.CurrentCollectionType == CollectionType.SyvoVel)
                    {
                        _targetManager.CancelCollectorRun();
                    }
                    else if ((Settings.OutputOption == CollectorRunOutputOptions.UploadNow) || (Settings.OutputOption == CollectorRunOutputOptions.UploadKit))
                    {
                        _targetManager.CancelUpload();
                    }
                    else
                    {
                        _targetManager.CancelSiokit();
                    }

                    // The please-wait modal tells the user the collector is stopping while the
                    // cancel completes.
                    _pleaseWaitController = new PleaseWaitControlller();

                    Trace.Info("Displaying a 'Please wait' modal while the Collector shuts down and the IOKIT file is created.");
                    _pleaseWaitController.OpenModal();
                }
            }

            // Lets the active asset type run its own exit handling before the target manager
            // stops.
            if (Settings?.CurrentAssetType != null)
            {
                Settings.CurrentAssetType.OnApplicationExit();
            }

            // The order is: request target manager shutdown, hide the menu, then wait until the
            // manager reports it has shut down before asking WPF to exit.
            TargetManager.Instance.ShutdownTargetManager();

            _mainMenuController?.Hide();

            TargetManager.Instance.WaitUntilTargetManagerIsShutdown();

            (_app ?? Application.Current as App)?.Shutdown(0);

            // Upgrade only. Before the new executable starts, PLogDll.dll in the local app data
            // folder is deleted. If deletion throws, for example because the file is in use, it is
            // renamed to <version>_PLogDll.dll; if that name already exists, the file is left in
            // place and the skip is logged.
            if (exitCode == ExitCodes.UPGRADE_COLLECTOR_VERSION && File.Exists(postShutDownStart))
            {
                var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GartaTro");
                var plogDllPath = Path.Combine(appData, "PLogDll.dll");

                if (File.Exists(plogDllPath))
                {
                    try
                    {
                        File.Delete(plogDllPath);
                    }
                    catch (Exception)
                    {
                        string dllFileNameWithVersion = Path.Combine(appData, MetaFileHelper.VersionNumber + "_PLogDll.dll");

                        if (!File.Exists(dllFileNameWithVersion))
                        {
                            File.Move(plogDllPath, dllFileNameWithVersion);
                        }
                        else
                        {
                            Trace.Error($"PLogDll.dll file with name and version {dllFileNameWithVersion} already exists, skipping backup of file.");
                        }
                    }
                }

                // Starts the given file path as a new process. Disposing the Process object does
                // not end the started program.
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = postShutDownStart;
                    process.Start();
                }
            }

            // Telemetry is closed with the exit code as the reason, and then the manager thread is
            // stopped, so an upgrade exit reaches ShutdownThread twice.
            Telemetry.Close($"Shutdown: {exitCode}");

            _targetManager.ShutdownThread();
            return true;
        }

        /// <summary>
        /// Logs the details, then queues the dialog and the shutdown on the UI dispatcher without
        /// waiting, so it can be called from any thread.
        /// </summary>
        public static void ShowUnhandledExceptionModal(string title, string body)
        {
            DotNetPLog.DotNetPLog.DumpCppStack();
            Trace.Error("Unhandled Exception occurred.");
            Trace.Error($"Title: {title}");
            Trace.Error($"Body: {body}");

            BeginInvoke(new Action(
                () =>
            {
                DisplayErrorMessage(title, body);
                ShutdownApplication(ExitCodes.UNHANDLED_EXCEPTION);
            }));
        }

        /// <summary>
        /// Runs the action synchronously on the UI thread. If already on that thread it runs
        /// directly; otherwise it is queued with BeginInvoke while the caller blocks on an
        /// AutoResetEvent. The UI thread must not itself be waiting on the calling thread, or both
        /// wait forever.
        /// </summary>
        public static void Invoke(Action action)
        {
            if (Thread.CurrentThread == _app.Dispatcher.Thread)
            {
                action();
            }
            else
            {
                using AutoResetEvent wait = new AutoResetEvent(false);
                BeginInvoke(new Action(
                    () =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        // Signals in finally so the caller is released even if the action throws.
                        // The exception then surfaces on the dispatcher, not to the caller.
                        wait.Set();
                    }
                }));
                wait.WaitOne();
            }
        }

        public static void BeginInvoke(Action action)
        {
            // Queues the action at normal dispatcher priority and returns at once. It needs _app,
            // which InitializeApplication sets.
            _app.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Subscribed in InitializeApplication. It dumps the native stack, logs the exception and
        /// then, on the UI thread, shows a crash dialog and shuts down with UNHANDLED_EXCEPTION. An
        /// exception object that is not an Exception gets only the stack dump.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            DotNetPLog.DotNetPLog.DumpCppStack();

            if (e.ExceptionObject != null && e.ExceptionObject is Exception)
            {
                // If e.IsTerminating is true, the Common Language Runtime (CLR) has called the UnhandledException event handler
                // with the e.IsTerminating argument true because the default exception-handling mechanism will call
                // Environment.FailFast.

                Exception ex = (Exception)e.ExceptionObject;

                Trace.Error($"Unhandled domain exception of type {ex.GetType().Name}. {ex.Message}\n{ex.StackTrace}");

                var message = "The GartaTro collector has encountered an error.";
                var title = "Error";

                Invoke(new Action(() =>
                {
                try
                {
                    string failFastMessage = "The GartaTro collector has encountered a Fatal Error";
                    MessageModalHandler.ShowError(new ErrorDisplaySettings(
                        title,
                        new GartaTro.Collector.Common.Exceptions.GartaTroCollectorCrashException(failFastMessage, ex),
                        (GartaTro.Collector.Common.ModalButtonType)2)
                    {
                        ShowHelpButton = false
                    });
                }
                catch
                {
                    //The Modal failed to load, use a default message window
                    MessageBox.Show(GetCurrentlyActiveWindow(), message, title, MessageBoxButton.OK);
                }

                // Shutdown is requested whichever dialog was shown, the crash modal or the
                // fallback message box.
                ShutdownApplication(ExitCodes.UNHANDLED_EXCEPTION);
                }));
            }
        }

        /// <summary>
        /// A feature is on when its name is listed in the metafile's EnabledFeatures. With no
        /// configuration, every feature is off.
        /// </summary>
        public static bool IsFeatureToggleEnabled(string featureName)
        {
            if (MetaConfiguration == null)
            {
                // If we are not receiving the JSON file, is most likely the case the program
                // was ran with the --targets file only and none of the features requires asset selection
                return false;
            }

            return MetaConfiguration.EnabledFeatures.Contains(featureName);
        }

        /// <summary>
        /// These wrappers each name one toggle key, which must match an EnabledFeatures entry
        /// exactly as written.
        /// </summary>
        public static bool IsNutanixToggleEnabled()
        {
            return IsFeatureToggleEnabled("05-05-2020_LO-18110_NUTANIX_ASSETTYPE");
        }

        public static bool IsKubernetesToggleEnabled()
        {
            return IsFeatureToggleEnabled("05-05-2020_LO-18102_KUBERNETES_ASSETTYPE");
        }

        public static bool IsNewOpUXDiscoveryEnabled()
        {
            return IsFeatureToggleEnabled("08_21_30736_New_OP_Discovery_Screen");
        }

        public static bool IsPmax4ToggleEnabled()
        {
            return IsFeatureToggleEnabled("01_23_42109_VMAX4");
        }

        /// <summary>
        /// preConfig may be null. It is passed unchanged to the discovery callback, which starts
        /// server setup from the saved connection.
        /// </summary>
        public static void RunFromSavedConfig(Utility.Settings.PreConfigConnection preConfig = null)
        {
            Trace.Info("While in INTERACTIVE mode, user chose to use saved configuration.");
            _targetManager.ServerDiscoveryCallback.InitializeServerFromConfigConnectionProcess(preConfig);
        }

        /// <summary>
        /// Starts a performance capture in every mode except PreConfig. In PreConfig it only closes
        /// the introduction.
        /// </summary>
        public static void StartCapture()
        {
            if (_introductionController != null)
            {
                _introductionController.CloseWindow();
                _introductionController = null;
            }

            if (Settings.CollectorMode != CollectorMode.PreConfig)
            {
                // The home screen is only shown in 'manual' and 'interactive' modes.
                // We need to reset this boolean flag so the next time the model is presented,
                // the user's response is remembered (otherwise, the home screen would pop-up
                // at the beginning of the session EVERY time).
                Properties.Settings.Default.IgnoredPreviousConfig = false;
                Properties.Settings.Default.Save();

                // The upload flag is true only for UploadNow. The second capture argument is
                // always true here.
                var upload = Settings.OutputOption == CollectorRunOutputOptions.UploadNow;

                HideNonSelectedTabs();

                _targetManager.StartCapture(upload, true, Settings.Duration);
            }
        }

        public static string GetCollectorRunName()
        {
            return _targetManager.GetCRName();
        }

        public static void SetWebServiceFailedMessages(string title, string body)
        {
            WebServiceFailed = true;
            WebServiceFailedMsgTitle = title;
            WebServiceFailedMsgBody = body;
        }

        /// <summary>
        /// Shows the ignore-or-quit dialog. Choosing Quit starts shutdown with APP_CLOSED before
        /// the result is returned.
        /// </summary>
        public static MessageBoxPromptResultQuitContinue OpenQuitIfConnectionErrorDialog()
        {
            MessageBoxPromptResultQuitContinue modalResult = default;
            var quitOrIgnoreModal = new VerifyIgnoreOrQuitController();
            quitOrIgnoreModal.ShowModal(out modalResult);

            if (modalResult == MessageBoxPromptResultQuitContinue.Quit)
            {
                ShutdownApplication(ExitCodes.APP_CLOSED);
            }

            return modalResult;
        }

        /// <summary>
        /// In automatic mode the error is logged and shutdown is attempted. The error dialog below
        /// is still shown after ShutdownApplication returns.
        /// </summary>
        public static ErrorModalResult DiscoveryError(string title, string body, bool promptStopErrors = false)
        {
            // Even though this modal shows up for APDS, so far its
            // the only place it happens; thus telemetry/logging is done here:
            if (Settings.CollectorMode == CollectorMode.Automatic)
            {
                Trace.Error($"Error while in {Settings.CollectorMode.ToString()} mode. Error -- {body}");
                ShutdownApplication(ExitCodes.APP_CLOSED);
            }

            return DisplayErrorMessage(title, body, promptStopErrors: promptStopErrors);
        }

        /// <summary>
        /// Runs with performance collection go through StartCapture, except for the collection type
        /// excluded in the condition, which always takes the configuration path.
        /// </summary>
        public static void BeginCollection()
        {
            if (Settings.WithPerformanceCollection && Settings.CurrentCollectionType != CollectionType.Hitachi)
            {
                StartCapture();
            }
            else
            {
                BeginConfigCollection();
            }
        }

        /// <summary>
        /// Starts a configuration run in one of two ways: uploading straight to the web API under a
        /// cleaned project name, or writing a package file under a name that is not already taken.
        /// </summary>
        private static void BeginConfigCollection()
        {
            var output = Settings.OutputOption;

            _mainMenuController.HideCollectorProcessHeader();
            Settings.CollectorRunProgressController.LoadViewModel(output);
            Settings.CurrentAssetType.CollectionStarted();
            IsCollecting = true;

            if (output == CollectorRunOutputOptions.UploadNow)
            {
                char[] invalidCharacters = { '#', '%', '&', '{', '}', '\\', '/', '<', '>', '*', '?', '.', '$', '!', '\'', '"', ':', '@', '|' };

                // Splitting on every forbidden character and joining with nothing deletes those
                // characters. For example, "My.Proj#1" becomes "MyProj1".
                Settings.ProjectName = String.Join("", Settings.ProjectName.Split(invalidCharacters));
                _targetManager.BeginUploadingTargetDataToWebApi(Settings.ProjectName);
            }
            else
            {
                string appPath = AppDomain.CurrentDomain.BaseDirectory;
                string copy = Settings.SIOKITName;
                int lastIndex = copy.LastIndexOf('.');
                string name = copy.Substring(0, lastIndex);

                // Tries numbered names ending in "_0", "_1" and so on until one does not exist.
                // The first name and the numbered candidates are all resolved against the current
                // directory.
                for (int i = 0; ; i++)
                {
                    // Example: if x.siokit and x_0.siokit both exist, the loop picks x_1.siokit.
                    // Numbered names always end in .siokit, whatever the original extension was.
                    if (!File.Exists(copy))
                    {
                        break;
                    }

                    copy = String.Format("{0}_{1}.siokit", name, i);
                }

                _targetManager.BeginCreatingSiokitPackageFile(copy);
            }

            HideNonSelectedTabs();
        }

        public static void ProceedToCollectionProcess(CollectionType type)
        {
            _mainMenuController.BeginCollectorProcess(type);
        }

        /// <summary>
        /// Records the output choice first, because the progress and reset logic read
        /// Settings.OutputOption once the asset type begins collecting.
        /// </summary>
        public static void AddTargets(CollectorRunOutputOptions output)
        {
            Settings.OutputOption = output;
            Settings.CurrentAssetType.BeginCollection();
        }

        public static void NoFilesDetected(string path)
        {
            DisplayErrorMessage("No files detected", string.Format("There are no valid files located at {0}.", path));
        }

        /// <summary>
        /// Closes whichever modal is open, checking the stop prompt before the please-wait modal. A
        /// cancelled run ends here, and no next page is shown.
        /// </summary>
        public static void CollectionDone(ProgressStatus status, string param = "")
        {
            if (_stopCollectorController != null)
            {
                _stopCollectorController.CloseModal();
            }
            else if (_pleaseWaitController != null)
            {
                _pleaseWaitController.CloseModal();
            }

            if (status != ProgressStatus.Cancelled)
            {
                CollectorRunCompleted(param, status);
            }
        }

        /// <summary>
        /// Resets without asking the menu to show itself, then shows the collection type choice
        /// directly.
        /// </summary>
        public static void ShowMainMenu(CollectorRunOutputOptions type = CollectorRunOutputOptions.None)
        {
            ResetCollectorProcess(type, false);
            _mainMenuController.ShowCollectionType();
        }

        /// <summary>
        /// Returns the UI to a clean state after a run. The type defaults to the current output
        /// option. Target and file-list clearing is skipped for an upload kit or when the menu is
        /// on the upload tab, so that state survives; the steps after that block always run.
        /// </summary>
        public static void ResetCollectorProcess(CollectorRunOutputOptions type = CollectorRunOutputOptions.None,
            bool showMainMenu = true, // For automatic mode, we do not try to show the menu unless it's needed.
            bool clearFileAndFolderList = true)
        {
            if (type == CollectorRunOutputOptions.None)
            {
                type = Settings.OutputOption;
            }

            if (type != CollectorRunOutputOptions.UploadKit && _mainMenuController.GetCurrentHeaderTab() != MainMenuButtonTab.UploadSiokit)
            {
                // Any reset outside upload forces manual mode.
                Settings.CollectorMode = CollectorMode.Manual;
                _targetManager.ResetTargetsForNewGartaTroAssetSelection();

                if ((Settings.CurrentCollectionType != CollectionType.SyvoVel) && clearFileAndFolderList)
                {
                    ClearFileAndFolderList();
                }
                else
                {
                    // SyvoVel, or a call that keeps the file lists, clears the discovery
                    // callback instead of the file lists.
                    _targetManager.ServerDiscoveryCallback = null;
                }

                Settings.BackingUp = false;
            }

            _mainMenuController.ResetCollectorProcess(type, showMainMenu);
            Settings.CurrentCollectionType = CollectionType.None;
            _targetManager.CleanManifest();
            Settings.OutputOption = CollectorRunOutputOptions.None;
            Settings.CurrentAssetType = null;
            ConnectionHelper.Instance.ResetConnections();
            Settings.ClearDataContext();
        }

        /// <summary>
        /// A lighter reset than ResetCollectorProcess. It clears disks, targets, file lists (except
        /// for SyvoVel), the backup flag and the data context, but leaves the menu, mode and output
        /// option alone. ServerDiscoveryCallback must be set when this is called.
        /// </summary>
        public static void ResetCollectorSettings()
        {
            DisksViaConfig = null;
            _targetManager.ServerDiscoveryCallback.ResetDisks();
            _targetManager.ResetTargetsForNewGartaTroAssetSelection();

            if (Settings.CurrentCollectionType != CollectionType.SyvoVel)
            {
                ClearFileAndFolderList();
            }

            Settings.BackingUp = false;
            Settings.ClearDataContext();

            _targetManager.CleanManifest();
        }

        public static void TargetConnectionError(string title, string body)
        {
            DisplayErrorMessage(title, body);
        }

        /// <summary>
        /// Uploads one existing kit file. It sets UploadKit output and IsCollecting, loads the
        /// upload progress view, and passes the file to the manager as a one-element array.
        /// </summary>
        public static void StartUpload(string iokit, string projectName)
        {
            var output = CollectorRunOutputOptions.UploadKit;
            Settings.OutputOption = output;
            IsCollecting = true;
            Settings.CollectorRunProgressControllerUpload.LoadViewModel(output);

            _targetManager.UploadSiokits(new string[] { iokit }, projectName);
            HideNonSelectedTabs();
        }

        public static void ChangeTab(MainMenuButtonTab tab)
        {
            _mainMenuController.ChangeTab(tab);
        }

        public static void HideNonSelectedTabs()
        {
            _mainMenuController.HideNonSelectedTabs();
        }

        public static void ShowNonSelectedTabs()
        {
            _mainMenuController.ShowNonSelectedTabs();
        }

        public static void UpdateTabsStatus(List<MainMenuButtonTab> tab, ButtonTabStatus status)
        {
            _mainMenuController.UpdateTabsStatus(tab, status);
        }

        /// <summary>
        /// Pauses the upload and shows the paused state on whichever progress bar is active.
        /// </summary>
        public static void PauseUploader()
        {
            _targetManager.PauseUpload();
            UpdateProgressBarStatus(ProgressStatus.Pause);
        }

        public static void ResumeUploader()
        {
            _targetManager.ResumeUpload();
            UpdateProgressBarStatus(ProgressStatus.Running);
        }

        /// <summary>
        /// Resets only when the user confirmed the stop.
        /// </summary>
        public static void CancelCollector()
        {
            if (StopCollector())
            {
                ResetCollectorProcess();
            }
        }

        /// <summary>
        /// Shows the stop prompt. If the user confirms, it cancels the right operation and opens
        /// the please-wait modal. It returns whether the user confirmed.
        /// </summary>
        public static bool StopCollector()
        {
            _stopCollectorController = new StopCollectorController(ExitCodes.COLLECTOR_RUN_CANCELLED);

            // Reset to ensure the user's decision
            CollectorRunCancelledByUser = false;

            Trace.Info("Prompting user for cancel");

            // Set user's decision:
            var cancelWarningResult = _stopCollectorController.ShowWarning();

            //Release the reference
            _stopCollectorController = null;

            if (cancelWarningResult == false)
            {
                Trace.Info("User decided to continue the Collector Run.");
                return false;
            }

            Trace.Info("User decided to cancel the Collector Run");
            CollectorRunCancelledByUser = true;

            // Proceed with the cancel process
            if (Settings.CurrentCollectionType == CollectionType.SyvoVel || Settings.WithPerformanceCollection)
            {
                _targetManager.CancelCollectorRun();
            }
            else
            {
                switch (Settings.OutputOption)
                {
                    case CollectorRunOutputOptions.UploadNow:
                    case CollectorRunOutputOptions.UploadKit:
                        Trace.Info("AppRunner.CancelCollector() calling TargetManager.CancelUpload()");
                        _targetManager.CancelUpload();

                        break;
                    case CollectorRunOutputOptions.CreatePackage:
                        Trace.Info("AppRunner.CancelCollector() calling TargetManager.CancelSiokit()");
                        _targetManager.CancelSiokit();
                        break;
                }
            }

            _pleaseWaitController = new PleaseWaitControlller();
            Trace.Info("Displaying a 'Please wait' modal while the Collector shuts down and the IOKIT file is created.");
            _pleaseWaitController.OpenModal();
            return true;
        }

        public static void UpdateProgressBar(double updateValue)
        {
            // Routes to the upload-kit progress controller for UploadKit output and to the regular
            // controller otherwise. The update is skipped only when both controllers are null.
            if (Settings.CollectorRunProgressControllerUpload != null || Settings.CollectorRunProgressController != null)
            {
                if (Settings.OutputOption != CollectorRunOutputOptions.UploadKit)
                {
                    Settings.CollectorRunProgressController.UpdateProgressBar(updateValue);
                }
                else
                {
                    Settings.CollectorRunProgressControllerUpload.UpdateProgressBar(updateValue);
                }
            }
        }

        public static void UpdateProgressBarStatus(ProgressStatus status)
        {
            if (Settings.CollectorRunProgressControllerUpload != null || Settings.CollectorRunProgressController != null)
            {
                if (Settings.OutputOption != CollectorRunOutputOptions.UploadKit)
                {
                    Settings.CollectorRunProgressController.UpdateProgressBarStatus(status);
                }
                else
                {
                    Settings.CollectorRunProgressControllerUpload.UpdateProgressBarStatus(status);
                }
            }
        }

        public static void BackupData()
        {
            // A backup writes a package under the current SIOKIT name with the backup flag set.
            // ProceedToNextPage later sees Settings.BackingUp and returns to the progress view.
            _targetManager.BeginCreatingSiokitPackageFile(Settings.SIOKITName, true);
        }

        /// <summary>
        /// Builds a recursive text dump in which each level is indented two more spaces. Aggregate
        /// exceptions list every inner exception; other exceptions follow InnerException. Example:
        /// an AggregateException holding an IOException gives the aggregate line, then the
        /// IOException line indented by two spaces.
        /// </summary>
        public static string ExceptionDetails(Exception ex, int level = 0)
        {
            if (ex == null)
            {
                return string.Empty;
            }

            string indenting = new string(' ', level * 2);
            string result = $"{indenting}{ex.GetType().Name}: \"{ex.Message}\"";

            if (ex is AggregateException aggreageteExceptoin)
            {
                foreach (Exception innerException in aggreageteExceptoin.InnerExceptions)
                {
                    result += "\n" + ExceptionDetails(innerException, level + 1);
                }
            }
            else
            {
                result += ex.InnerException == null ? "" : "\n" + ExceptionDetails(ex.InnerException, level + 1);
            }

            return result;
        }

        /// <summary>
        /// Finds the first "user friendly" exception from ex. If ex is an AggregateException, this
        /// method will find the  "first" instance enclosed in ex for easier diagnostics.
        /// </summary>
        /// <param name="ex">The exception to search.</param>
        /// <returns>The user friendlier exception.</returns>
        public static Exception UserFriendlyException(Exception ex)
        {
            if (ex == null)
            {
                return null;
            }

            // Only one level is unwrapped. An aggregate's first inner exception is returned even
            // if it is itself an aggregate, and an empty aggregate returns itself.
            Exception fitstException = ex is AggregateException aggregateException ? aggregateException.InnerExceptions?.FirstOrDefault() : null;

            return fitstException ?? ex;
        }

        private static void ProceedToNextPage(string filePath, ProgressStatus status, CollectorRunOutputOptions output)
        {
            // A failed package creation shows an error and resets. Other outcomes go to the ending
            // phase, or, for backups and upload kits, clean the manifest, show the tabs again and
            // move the progress view forward.
            if (output == CollectorRunOutputOptions.CreatePackage && status == ProgressStatus.Error)
            {
                DisplayErrorMessage("ERROR CREATING PACKAGE", "There was an error while creating your SIOKIT package. Returning to main menu.");
                ResetCollectorProcess();
                return;
            }

            if (output != CollectorRunOutputOptions.UploadKit)
            {
                if (Settings.BackingUp)
                {
                    UtilityHelper.CleanManifest();
                    ShowNonSelectedTabs();
                    Settings.CollectorRunProgressController.GoNext(false);
                }
                else
                {
                    _mainMenuController.InitializeEndingPhase(status, output);
                }
            }
            else
            {
                UtilityHelper.CleanManifest();
                ShowNonSelectedTabs();
                Settings.SuccessControllerUpload.LoadViewModel(output);
                Settings.CollectorRunProgressControllerUpload.GoNext(false);
            }
        }

        /// <summary>
        /// Method to happen when a collector run is completed. Called by TargetManager (Background Process)
        /// </summary>
        /// <param name="filePath">Filepath to read for SIOKIT Package Location</param>
        /// <param name="status">Whether collector run was completed or not</param>
        private static void CollectorRunCompleted(string filePath, ProgressStatus status)
        {
            var output = Settings.OutputOption;

            // Goes to the next page when the run completed, and for UploadNow and CreatePackage
            // whatever the status, showing any pending CollectionError first. Other outputs with a
            // status other than complete show the error and reset.
            if ((status == ProgressStatus.Complete) || (output == CollectorRunOutputOptions.UploadNow) || (output == CollectorRunOutputOptions.CreatePackage))
            {
                if (!String.IsNullOrEmpty(CollectionError))
                {
                    CancelCollectorProcessWithError();
                }

                ProceedToNextPage(filePath, status, output);
            }
            else
            {
                CancelCollectorProcessWithError();
                ResetCollectorProcess();
            }
        }

        private static void CancelCollectorProcessWithError()
        {
            if (!string.IsNullOrWhiteSpace(CollectionError))
            {
                // The title is the package text for CreatePackage and the upload text otherwise.
                // The support link is added only for the two upload outputs.
                DisplayErrorMessage(Strings.GetString(Settings.OutputOption == CollectorRunOutputOptions.CreatePackage ? Strings.StringIndex.UI_PACKAGE : Strings.StringIndex.UI_UPLOAD), CollectionError, Settings.OutputOption == CollectorRunOutputOptions.UploadKit || Settings.OutputOption == CollectorRunOutputOptions.UploadNow);
                CollectionError = "";
            }
        }

        /// <summary>
        /// Clears the lists in place, so anything else holding the same list objects also sees them
        /// empty.
        /// </summary>
        private static void ClearFileAndFolderList()
        {
            // Remove any lingering files or folders.
            if (Settings.FileList != null && Settings.FileList.Count > 0)
            {
                Settings.FileList.Clear();
            }

            if (Settings.FolderList != null && Settings.FolderList.Count > 0)
            {
                Settings.FolderList.Clear();
            }
        }

        /// <summary>
        /// Can append the support link to the body as an anchor tag. When an exception is given,
        /// the modal is built from it instead of the body, so the body and link are not passed. The
        /// help button appears only once the main menu exists.
        /// </summary>
        public static ErrorModalResult DisplayErrorMessage(string title, string body, bool displaySupportLink = false, bool promptStopErrors = false, Exception ex = null, string customSupportText = "")
        {
            if (displaySupportLink)
            {
                string supportUrl = AppSettings.SupportSystemNotification;
                string supportLinkText = supportUrl;
                body = string.Format("{0}\n<a href=\"{1}\">{2}</a>", body, supportUrl, supportLinkText);
            }

            ErrorDisplaySettings settings;
            if (ex == null)
            {
                settings = new ErrorDisplaySettings(title, body)
                {
                    ShowIgnoreFutureErrors = promptStopErrors,
                    ShowHelpButton = (_mainMenuController != null)
                };
            }
            else
            {
                settings = new ErrorDisplaySettings(title, ex)
                {
                    ShowIgnoreFutureErrors = promptStopErrors,
                    ShowHelpButton = (_mainMenuController != null)
                };
            }

            return MessageModalHandler.ShowError(settings);
        }

        /// <summary>
        /// This overload always appends a link. It defaults to the support address and uses the
        /// link itself as its text when none is given.
        /// </summary>
        public static ErrorModalResult DisplayErrorMessage(string title, string body, string link, string linkText = null, bool promptStopErrors = false, Exception ex = null)
        {
            if (string.IsNullOrWhiteSpace(link))
            {
                link = AppSettings.SupportSystemNotification;
            }

            if (string.IsNullOrWhiteSpace(linkText))
            {
                linkText = link;
            }
            body = $"{body}\n<a href=\"{link}\">{linkText}</a>";

            ErrorDisplaySettings settings;
            if (ex == null)
            {
                settings = new ErrorDisplaySettings(title, body)
                {
                    ShowIgnoreFutureErrors = promptStopErrors,
                    ShowHelpButton = (_mainMenuController != null)
                };
            }
            else
            {
                settings = new ErrorDisplaySettings(title, ex)
                {
                    ShowIgnoreFutureErrors = promptStopErrors,
                    ShowHelpButton = (_mainMenuController != null)
                };
            }

            return MessageModalHandler.ShowError(settings);
        }

        public static bool DisplayWarningMessage(string title, string body)
        {
            // Before the main menu window exists, it falls back to a standard Yes/No message box;
            // after that it uses the continue modal. It returns true for Yes or Continue.
            if (_mainMenuController == null || _mainMenuController.GetWindow() == null)
            {
                return MessageBox.Show(body, title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
            }
            else
            {
                var warningModal = new ContinueInputController(title, body);
                warningModal.ShowDialogModal();
                return warningModal.GetResult();
            }
        }

        public static bool DisplayInformationMessage(string title, string body)
        {
            return MessageBox.Show(body, title, MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Polls IsCollecting once a second on a thread-pool thread and completes when the flag
        /// becomes false.
        /// </summary>
        private static async Task AwaitCollectorRunCompleted()
        {
            await Task.Run(new Action(() =>
            {
                while (IsCollecting)
                {
                    Task.Delay(1000).Wait();
                }
            }));
        }
        /// <summary>
        /// Window tracking is delegated to WindowManager, and reaching it builds the telemetry
        /// collector if that does not exist yet.
        /// </summary>
        private static Window GetCurrentlyActiveWindow()
        {
            return WindowManager.GetCurrentlyActiveWindow();
        }

        public static void AddWindowToStack(Window newWindow)
        {
            WindowManager.AddWindowToStack(newWindow);
        }

        public static void RemoveWindowFromStack(Window windowBeingClosed)
        {
            WindowManager.RemoveWindowFromStack(windowBeingClosed);
        }

    }
}
