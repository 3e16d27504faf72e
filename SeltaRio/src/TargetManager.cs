/*
 * Receives callbacks from the DotNetPLog base class during discovery, credential prompts,
 * collector runs, packaging, upload, inventory export and update checks, and passes each one to
 * the UI through AppRunner. Handlers whose caller needs an answer use AppRunner.Invoke, which
 * blocks until the UI block finishes and then returns the user's choice. Status-only handlers use
 * BeginInvoke and return at once. ServerDiscoveryCallback and CollectorRunController are attached
 * from outside; when either is null, the handlers that check it skip their UI step or return a
 * default. State is shared across calls through the singleton instance, _retryingTarget,
 * CurrentError, GuestVMsCaptured and AppRunner's IsCollecting flag. OnGetCollectorInfoCallback
 * must be set before an update check reports back.
 */
using DotNetPLog;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Models;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Inventory;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Modals.ErrorControllers;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Utility.Handler;

namespace SeltaRio
{
    /// <summary>
    /// Implementing IInventoryCallbacks lets OnInventorySaved pass this same instance to the Excel
    /// and zip generators, which then report back through OnExcelFileSaved or
    /// OnErrorDuringExcelGeneration.
    /// </summary>
    public class TargetManager : DotNetPLog.DotNetPLog, Utility.Inventory.IInventoryCallbacks
    {
        #region Fields

        /// <summary>
        /// Holds the shared instance. Instance creates it on first read with default name and
        /// version, and InitializeTargetManager replaces it whenever called, so references taken
        /// earlier keep pointing to the old object.
        /// </summary>
        private static TargetManager _instance = null;

        /// <summary>
        /// Set by the remote server window (server flow V1) before it adds a vCenter target whose
        /// certificate did not verify; the credentials prompt for that target then shows the warning.
        /// </summary>
        public static bool showSslWarning;
        /// <summary>
        /// The target the user chose to retry after an SSH failure.
        /// OnCommunicationErrorDuringDiscovery compares it by reference to skip the SSH prompt on
        /// that target's next failure; a successful connect or the end of error handling sets it
        /// back to null.
        /// </summary>
        private Target _retryingTarget = null;

        public delegate void Target2GenericCallbackRaised(string topic, string jsonPayload);
        /// <summary>
        /// Receives the topic and raw JSON of each generic target event except VmVirtualMachine
        /// ones, on the UI thread. While it is null those events are parsed and then dropped.
        /// </summary>
        public Target2GenericCallbackRaised Target2GenericCallback = null;

        /// <summary>
        /// Written from the code of the latest discovery communication error. It decides the branch
        /// taken when no discovery callback is attached.
        /// </summary>
        public Utility.Enums.ErrorCodes CurrentError;
        /// <summary>
        /// Output name for the inventory workbook or zip. OnInventorySaved fills it only when it is
        /// null or empty, and the value then stays for later saves, including its extension.
        /// </summary>
        public string InventoryOutputFileName = null;
        /// <summary>
        /// Handed unchanged to the Excel and zip generators in OnInventorySaved.
        /// </summary>
        public ITargetManagerOptions Options;

        /// <summary>
        /// Number of VmVirtualMachine events received; this class only increments it and never
        /// resets it, and the collector-run screen is shown the running total.
        /// </summary>
        public int GuestVMsCaptured = 0;

        /// <summary>
        /// Receives the update-check result built in OnGetCollectorInfoResponse; it is invoked on
        /// the thread that delivered the response, not through AppRunner.
        /// </summary>
        public Action<SoftwareUpdateManagerResponse> OnGetCollectorInfoCallback = null;

        /// <summary>
        /// This and the next three properties read the helper singletons on every access rather
        /// than keeping a reference in a field.
        /// </summary>
        private ErrorCodesHelper ErrorCodesInstance
        {
            get
            {
                return ErrorCodesHelper.Instance;
            }
        }

        private ConnectionTypeHelper ConnectionTypeInstance
        {
            get
            {
                return ConnectionTypeHelper.Instance;
            }
        }

        private ConnectionHelper ConnectionInstance
        {
            get
            {
                return ConnectionHelper.Instance;
            }
        }

        private CredentialsHelper CredentialsInstance
        {
            get
            {
                return CredentialsHelper.Instance;
            }
        }

        #endregion Fields

        /// <summary>
        /// On first use without InitializeTargetManager, the instance is built with the executing
        /// assembly's name and version and no trace.
        /// </summary>
        public static TargetManager Instance
        {
            get { return _instance ?? (_instance = new TargetManager()); }
        }

        /// <summary>
        /// Always constructs a new instance and replaces the stored one. Null name or version fall
        /// back to the executing assembly's values inside the constructor.
        /// </summary>
        public static TargetManager InitializeTargetManager(string applicationName, string applicationVersion, ITrace trace)
        {
            return _instance = new TargetManager(applicationName, applicationVersion, trace);
        }

        #region SyvoVel Specific Methods
        /// <summary>
        /// Discovery UI hook. Disk, Active Directory, sudo, cluster and client-certificate handlers
        /// check it and skip their UI step, or return Cancel or false, while it is null.
        /// </summary>
        public IServerDiscoveryCallback ServerDiscoveryCallback { get; set; }

        /// <summary>
        /// Collector-run screen. Progress reports, communication errors and VM counts are shown
        /// only while it is set; otherwise they are dropped.
        /// </summary>
        public Controllers.Base.LinkedListBasePerformanceController CollectorRunController { get; set; }

        #endregion SyvoVel Specific Methods

        #region Constructor/Destructor

        /// <summary>
        /// Private, so instances come only from Instance or InitializeTargetManager. Each null
        /// argument is replaced by the assembly's name or version before reaching the base
        /// constructor.
        /// </summary>
        private TargetManager(string applicationName = null, string applicationVersion = null, ITrace trace = null) : base(applicationName ?? Assembly.GetExecutingAssembly().GetName().Name, applicationVersion ?? Assembly.GetExecutingAssembly().GetName().Version.ToString(), trace)
        {
        }

        #endregion Constructor/Destructor

        #region IInventoryCallbacks Implementation

        /// <summary>
        /// Inventory containing a vCenter is packaged as a zip; otherwise a single workbook is
        /// written. Generation runs off the calling thread and reports back through
        /// OnExcelFileSaved or OnErrorDuringExcelGeneration.
        /// </summary>
        public override void OnInventorySaved(List<string> filenames)
        {
            // A new generator for every save; HasVCenter on the saved file list decides between
            // the zip and single-workbook paths below.
            InventoryGenerateExcel excelGenerator = new InventoryGenerateExcel();
            bool needsZip = excelGenerator.HasVCenter(filenames);

            // A name set earlier by the caller is kept; only an empty one gets a default with the
            // matching extension.
            if (string.IsNullOrEmpty(InventoryOutputFileName))
            {
                // The default extension follows needsZip, so a zip package is never given an .xlsx
                // name when no name was set.
                InventoryOutputFileName = needsZip ? "filler.zip" : "filler.xlsx";
            }

            if (!needsZip)
            {
                // Task.Run returns at once, so this handler finishes before the file exists;
                // completion or failure arrives later through the callbacks on this instance.
                Task.Run(() => excelGenerator.BeginGeneratingExcel(filenames, InventoryOutputFileName, this, Options, true));
            }
            else
            {
                Task.Run(() => excelGenerator.BeginGeneratingZip(filenames, InventoryOutputFileName, this, Options));
            }
        }

        /// <summary>
        /// Reached from the generator's background task. BeginInvoke hands the saved path to the
        /// current asset type on the UI thread without waiting.
        /// </summary>
        public void OnExcelFileSaved(string filePath)
        {
            AppRunner.BeginInvoke(() =>
            {
                AppRunner.Settings.CurrentAssetType.ExcelReportComplete(filePath);
            });
        }

        /// <summary>
        /// Marshalled like OnExcelFileSaved; the error text and the fatal flag go to the asset type
        /// unchanged.
        /// </summary>
        public void OnErrorDuringExcelGeneration(string error, bool fatal)
        {
            AppRunner.BeginInvoke(() =>
            {
                AppRunner.Settings.CurrentAssetType.ExcelReportError(error, fatal);
            });
        }

        #endregion IInventoryCallbacks Implementation

        #region TargetManager Implementation

        /// <summary>
        /// IsCollecting is cleared before the argument checks, so even a call with a null title or
        /// body leaves the run marked stopped before it throws.
        /// </summary>
        protected override void OnTargetManagerFatalError(TargetManagerErrorType errorType,
            string title, string body)
        {
            AppRunner.IsCollecting = false;
            if (title == null)
            {
                throw new ArgumentNullException("title");
            }

            if (body == null)
            {
                throw new ArgumentNullException("body");
            }
            LogError(String.Format("OnTargetManagerFatalError() errorType={0} title=\"{1}\" body=\"{2}\"",
                errorType, title, body));

            // Called directly on the calling thread, not through Invoke or BeginInvoke like most
            // handlers here.
            AppRunner.ShowUnhandledExceptionModal(title, body);
        }

        protected override void OnTargetManagerShutdown()
        {
            LogInfo("OnTargetManagerShutdown()");
            // Only logs, then leaves all shutdown work to the base class.
            base.OnTargetManagerShutdown();
        }

        protected override void OnCollectorRunStarted(bool willConnectToWebService, TimeSpan duration)
        {
            // StartTime and WebServiceConnected are set in the same UI block, just before the
            // asset type is told that collection started.
            AppRunner.BeginInvoke(()
            =>
            {
                AppRunner.StartTime = DateTime.Now;
                AppRunner.WebServiceConnected = willConnectToWebService;
                AppRunner.Settings.CurrentAssetType.CollectionStarted();
            });
        }

        protected override void OnCollectorRunCompleted(int status, string filename)
        {
            // IsCollecting is cleared right away on the calling thread, before the UI notification
            // is queued. The status argument does not change which branch runs.
            AppRunner.IsCollecting = false;
            // A user cancel reports Cancel instead of Complete, and the run's filename is not
            // passed on either way.
            if (AppRunner.CollectorRunCancelledByUser)
            {
                LogInfo(
                    "OnCollectorRunCompleted() was triggered due to user closing application while collector run was in progress.");
                AppRunner.BeginInvoke(() =>
                {
                    AppRunner.Settings.CurrentAssetType.CollectionComplete(ProgressStatus.Cancel, "");
                });
                return;
            }

            AppRunner.BeginInvoke(()
                => {
                        AppRunner.Settings.CurrentAssetType.CollectionComplete(
                            ProgressStatus.Complete, "");
                    });
        }

        protected override void OnTargetProgressReport(TargetProgressReport report)
        {
            // A null report throws even when no controller is set. With a controller, the report
            // object is handed over as is on the UI thread.
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            if (CollectorRunController != null)
            {
                AppRunner.BeginInvoke(() =>
                {
                    CollectorRunController.UpdateProgress(report);
                });
            }
        }

        /// <summary>
        /// Invoke waits for the controller to mark the target before the collector run continues.
        /// </summary>
        protected override void OnCommunicationErrorDuringCollectorRun(Target target)
        {
            // target.Name is read before anything else, so a null target throws here. Without a
            // controller the error is only logged.
            LogInfo(String.Format("OnCommunicationErrorDuringCollectorRun() target={0}", target.Name));
            if (CollectorRunController != null)
            {
                AppRunner.Invoke(() =>
                {
                    CollectorRunController.SetTargetCommunicationError(target);
                });
            }
        }

        protected override void OnIokitFileCreatedButWebServiceFailed(string title, string body)
        {
            // Both texts must be non-null. They are only stored on AppRunner for later display;
            // nothing is shown from here.
            if (title == null)
            {
                throw new ArgumentNullException("title");
            }

            if (body == null)
            {
                throw new ArgumentNullException("body");
            }
            LogInfo(String.Format("OnIokitFileCreatedButWebServiceFailed() title=\"{0}\" body=\"{1}\"", title, body));
            AppRunner.SetWebServiceFailedMessages(title, body);
        }

        /// <summary>
        /// Returns the folder the user picked, or null. The reason is only written to the log and
        /// does not change the dialog.
        /// </summary>
        protected override String OnNeedToPickNewTempFolder(NewTempFolderReason reason, string title, string body)
        {
            LogInfo(String.Format("OnNeedToPickNewTempFolder() reason=\"{0}\" title=\"{1}\" body=\"{2}\"", reason, title,
                body));
            String folderPath = String.Empty;
            // Invoke blocks until the dialog closes, so folderPath is set before it is read below;
            // BeginInvoke would return before the user picks.
            AppRunner.Invoke(()
                => {
                        folderPath = UtilityHelper.OpenFolderDialog(title, body);
                    });
            // An empty or cancelled selection is reported to the base class as null.
            if (String.IsNullOrEmpty(folderPath))
            {
                return null;
            }

            return folderPath;
        }


        #region SyvoVel Implementation

        public override void OnSiokitPackageFileProgress(long bytesWritten, long totalBytes)
        {
            // Only negative values are rejected; each one throws with the name of the offending
            // argument.
            if (bytesWritten < 0)
            {
                throw new ArgumentNullException("bytesWritten");
            }

            if (totalBytes < 0)
            {
                throw new ArgumentNullException("totalBytes");
            }

            AppRunner.BeginInvoke(
                ()
                    => {
                            // The label depends on the output option: UploadNow shows
                            // PreparingUpload while the package is written, any other option shows
                            // Running. Example: 512 of 2048 bytes gives a bar value of 25.0.
                            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow)
                            {
                                AppRunner.UpdateProgressBarStatus(ProgressStatus.PreparingUpload);
                            }
                            else
                            {
                                AppRunner.UpdateProgressBarStatus(ProgressStatus.Running);
                            }

                            // A totalBytes of zero gives infinity or NaN here, since the arguments
                            // are only checked for being negative.
                            AppRunner.UpdateProgressBar(bytesWritten * 100.0 / totalBytes);
                            // Every progress report sets IsCollecting back to true, even if
                            // another handler cleared it in the meantime.
                            AppRunner.IsCollecting = true;
                        });
        }

        public override void OnSiokitPackageFileComplete(string filename, bool cancelled)
        {
            // A null filename is accepted only for a cancelled package.
            if (!cancelled && filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            // Logged on the calling thread before the UI block is queued; a cancelled call may log
            // a null filename.
            LogInfo(String.Format("OnSiokitPackageFileComplete() filename={0}", filename));
            AppRunner.BeginInvoke(()
                => {
                        // A cancelled package reports Cancel with an empty name; otherwise the
                        // filename is passed on with Complete.
                        var ast = AppRunner.Settings.CurrentAssetType;
                        if(cancelled){
                            ast.CollectionComplete(ProgressStatus.Cancel, "");
                        }else{
                            ast.CollectionComplete(ProgressStatus.Complete, filename);
                        }
                        // Cleared only after the asset type has been notified, inside the same UI
                        // block.
                        AppRunner.IsCollecting = false;
                    });
        }

        /// <summary>
        /// Carries no details, so the UI only learns that packaging failed, shown as Error on both
        /// the progress bar and the asset type.
        /// </summary>
        public override void OnSiokitPackageFileError()
        {
            LogInfo(String.Format("OnSiokitPackageFileError()"));
            AppRunner.BeginInvoke(()
                => {
                        AppRunner.UpdateProgressBarStatus(ProgressStatus.Error);
                        AppRunner.Settings.CurrentAssetType.CollectionComplete(
                            ProgressStatus.Error, "");
                        AppRunner.IsCollecting = false;
                    });
        }


        /// <summary>
        /// Only a negative percentage is rejected. The value goes to the progress bar unscaled, on
        /// the same 0 to 100 range that package progress produces.
        /// </summary>
        public override void OnUploaderWebApiProgress(double percentComplete, TimeSpan estimatedTimeRemaining,
            bool haveEstimatedTime)
        {
            if (percentComplete < 0)
            {
                throw new ArgumentNullException("percentComplete");
            }
            AppRunner.BeginInvoke(()
                => {
                        AppRunner.UpdateProgressBarStatus(ProgressStatus.Running);
                        AppRunner.UpdateProgressBar(percentComplete);
                    });
        }

        /// <summary>
        /// Both branches map Complete, Cancelled and Error to the matching ProgressStatus. Any
        /// other status sends no completion and only clears IsCollecting.
        /// </summary>
        public override void OnUploaderWebApiComplete(UploadWebApiCompleteStatus status)
        {
            LogInfo(String.Format("OnUploaderWebApiComplete() status={0}", status));
            AppRunner.BeginInvoke(()
                => {
                        // Read inside the UI block, so the asset type current when the block runs
                        // decides the branch, not the one current when the upload finished.
                        var ast = AppRunner.Settings.CurrentAssetType;
                        // With no current asset type the result goes to AppRunner directly; both
                        // paths clear IsCollecting whatever the status.
                        if (ast == null)
                        {
                            if (status == UploadWebApiCompleteStatus.Complete)
                            {
                                AppRunner.CollectionDone(ProgressStatus.Complete, "");
                            }
                            else if (status == UploadWebApiCompleteStatus.Cancelled)
                            {
                                AppRunner.CollectionDone(ProgressStatus.Cancel, "");
                            }
                            else if (status == UploadWebApiCompleteStatus.Error)
                            {
                                LogInfo(
                                    "OnUploaderWebApiComplete(...) returned UploadWebApiCompleteStatus.Error");
                                AppRunner.UpdateProgressBarStatus(ProgressStatus.Error);
                                AppRunner.CollectionDone(ProgressStatus.Error, "");
                            }

                            AppRunner.IsCollecting = false;
                            return;
                        }
                        if (status == UploadWebApiCompleteStatus.Complete)
                        {
                            ast.CollectionComplete(ProgressStatus.Complete, "");
                        }
                        else if (status == UploadWebApiCompleteStatus.Cancelled)
                        {
                            ast.CollectionComplete(ProgressStatus.Cancel, "");
                        }
                        else if (status == UploadWebApiCompleteStatus.Error)
                        {
                            LogInfo("OnUploaderWebApiComplete(...) returned UploadWebApiCompleteStatus.Error");
                            AppRunner.UpdateProgressBarStatus(ProgressStatus.Error);
                            ast.CollectionComplete(ProgressStatus.Error, "");
                        }

                        AppRunner.IsCollecting = false;
                    });
        }

        /// <summary>
        /// A null message throws before anything is logged. The log records all three arguments;
        /// the UI block runs later.
        /// </summary>
        public override void OnUploaderWebApiError(String errorMsgForDisplay, bool reconnecting,
            bool serverSslCertInvalid)
        {
            if (errorMsgForDisplay == null)
            {
                throw new ArgumentNullException("errorMsgForDisplay");
            }
            LogInfo(
                String.Format(
                    "OnUploaderWebApiError() errorMsgForDisplay={0} reconnecting={1} serverSslCertInvalid={2}",
                    errorMsgForDisplay, reconnecting, serverSslCertInvalid));

            AppRunner.BeginInvoke(
                    () => {
                        // While reconnecting only the status changes; the error text is kept only
                        // when the uploader gives up.
                        if (reconnecting)
                        {
                            AppRunner.UpdateProgressBarStatus(ProgressStatus.Reconnecting);
                            return;
                        }
                        // Only stores the text for display. This block does not end the collection
                        // or clear IsCollecting.
                        AppRunner.CollectionError = errorMsgForDisplay;
                    });
        }

        #endregion SyvoVel Implementation

        #region TargetManager Handlers

        /// <summary>
        /// No exception details are passed in, so a fixed title and message are shown after
        /// logging.
        /// </summary>
        protected override void OnUnhandledException()
        {
            LogError("OnUnhandledException()");
            AppRunner.ShowUnhandledExceptionModal("Error", "An unexpected error has occurred.");
        }

        /// <summary>
        /// Always declines running from a previously installed config.
        /// </summary>
        protected override DotNetPLog.MessageBoxPromptResult OnRunFromPreviouslyInstalledConfig()
        {
            return DotNetPLog.MessageBoxPromptResult.Failure;
        }

        /// <summary>
        /// A null target throws before anything is queued.
        /// </summary>
        protected override void OnConnectingToTarget(Target target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            AppRunner.BeginInvoke(() =>
            {
                // SetCurrentTarget runs first in the same UI block, so the target is already
                // current when ConnectionToTargetStarted runs.
                ConnectionInstance.SetCurrentTarget(target);
                ConnectionInstance.ConnectionToTargetStarted(target);
            });
        }

        /// <summary>
        /// Cancels by Target object, unlike OnPromptUserForCredentials, which cancels by display
        /// name.
        /// </summary>
        protected override void OnConnectingToTargetCancelled(Target target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            LogInfo(String.Format("OnConnectingToTargetCancelled() target={0}", target.Name));
            AppRunner.BeginInvoke(() =>
            {
                ConnectionInstance.ConnectionToTargetCancelled(target);
            });
        }

        protected override void OnConnectingToTargetComplete(Target target, bool isError)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            AppRunner.BeginInvoke(
                        () => {
                                    // On success the current target is finalized before completion
                                    // is reported, and any SSH retry mark is cleared.
                                    if (!isError)
                                    {
                                        ConnectionInstance.FinalizeCurrentTarget();
                                        ConnectionInstance.ConnectionToTargetComplete(target);
                                        _retryingTarget = null;
                                    }
                                    else
                                    {
                                        //Check for Assets that Connect Outside of a Phase
                                        if (AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel)
                                        {
                                            // In SyvoVel collections a failed connect is reported
                                            // here only in PreConfig mode; every other collection
                                            // type always reports it.
                                            if (AppRunner.Settings.CollectorMode == Utility.Classes.CollectorMode.PreConfig)
                                            {
                                                ConnectionInstance.ConnectionToTargetFailed(target);
                                            }
                                        }
                                        else
                                        {
                                            ConnectionInstance.ConnectionToTargetFailed(target);
                                        }
                                    }
                                }
            );
        }

        /// <summary>
        /// Only target and display are checked for null; stage and total become a whole percentage
        /// on the UI thread.
        /// </summary>
        protected override void OnConnectingToTargetProgressUpdate(Target target, string display, int stage, int total)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (display == null)
            {
                throw new ArgumentNullException("display");
            }
            AppRunner.BeginInvoke(
                 ()
                     => {
                             int percent = 0;

                             // Checked before the zero test so stage 0 of total 0 reports 100%.
                             // Otherwise the percentage is floored, e.g. stage 2 of total 3 gives
                             // 66.
                             if (stage == total)
                             {
                                 percent = 100;
                             }
                             else if (total == 0)
                             {
                                 percent = 0;
                             }
                             else
                             {
                                 // Decimal division keeps the fraction; integer division would
                                 // give 0 for every stage below total.
                                 percent =
                                     (int)Math.Floor((decimal)stage / (decimal)total * 100);
                             }

                             // The display text and the computed percent are passed together for
                             // the given target.
                             ConnectionInstance.UpdateTargetConnectionProgress(target, display, percent);
                         });
        }

        /// <summary>
        /// disks must be non-null; target is not checked and goes to the discovery callback as
        /// received.
        /// </summary>
        protected override void OnDisksDiscovered(Target target, Disk[] disks)
        {
            if (disks == null)
            {
                throw new ArgumentNullException("disks");
            }
            LogInfo(String.Format("OnDisksDiscovered() disks.Length={0}", disks.Length));

            AppRunner.BeginInvoke(()
                    =>
            {
                // Disks are added to the current target even when no discovery callback is
                // attached.
                ConnectionInstance.AddDisksAndServersToCurrentTarget(disks);

                if (ServerDiscoveryCallback != null)
                {
                    // The last argument is true only in PreConfig mode.
                    ServerDiscoveryCallback.AddDisks(target, disks, AppRunner.Settings.CollectorMode == Utility.Classes.CollectorMode.PreConfig);
                }
            });
        }

        protected override void OnDuplicateTargetErrorDuringDiscovery(Target duplicate, string title, string error)
        {
            // All three arguments must be non-null. The duplicate is only logged, with no UI
            // change.
            if (duplicate == null)
            {
                throw new ArgumentNullException("duplicate");
            }

            if (title == null)
            {
                throw new ArgumentNullException("title");
            }

            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            LogInfo(String.Format(
                    "OnDuplicateTargetErrorDuringDiscovery() duplicate={0} title=\"{1}\" error=\"{2}\"",
                    duplicate.Name, title, error));
        }

        protected override void OnCommunicationErrorDuringDiscovery(Target target, string title, string body, int code)
        {
            // target.Name is read here before any check, so target must be non-null.
            LogInfo(
                    String.Format(
                        "OnCommunicationErrorDuringDiscovery() target={0} title=\"{1}\" body=\"{2}\" code={3}",
                        target.Name, title, body, code));

            // CurrentError is written here on the calling thread and read later inside the
            // dispatched block, so a second error arriving before that block runs changes which
            // branch the first error takes.
            ErrorCodesInstance.TryParse(code, out CurrentError);

            AppRunner.BeginInvoke(() =>
            {
                // With a discovery callback the error is handled in the discovery flow; without
                // one only CurrentError picks between completing the connection and a generic
                // error.
                if (ServerDiscoveryCallback != null)
                {
                    // The failure is recorded on ConnectionHelper first, before any retry prompt
                    // or dialog below.
                    ConnectionInstance.ConnectionToTargetFailed(target);
                    // Protocol should be SSH if this is part of the SSH retry process.
                    if (_retryingTarget == null || _retryingTarget != target)
                    {
                        // CurrentProtocol is nullable. With no protocol, or a protocol other than
                        // SSH, the SSH prompt is skipped and handling falls through to the
                        // connection-type checks.
                        if (ServerDiscoveryCallback.CurrentProtocol != null)
                        {
                            if (ServerDiscoveryCallback.CurrentProtocol.Value == DotNetPLog.TargetProtocol.SSH)
                            {
                                // A Continue-only error modal with no help button; its Default
                                // return is taken as the choice to retry.
                                var response = MessageModalHandler.ShowError(
                                    new ErrorDisplaySettings(title, body, GartaTro.Collector.Common.ModalButtonType.Continue)
                                    {
                                        ShowHelpButton = false,
                                        Instructions = ""
                                    }
                                );

                                if (response.ReturnType == Utility.Enums.MessageDisplay.ErrorModalReturnType.Default)
                                {
                                    // Remembering the target marks it as being retried, so its
                                    // next failure skips the SSH prompt; a successful connect
                                    // clears it in OnConnectingToTargetComplete.
                                    _retryingTarget = target;
                                    ServerDiscoveryCallback.RetryRemoteConnection();
                                    return;
                                }
                                else
                                {
                                    // Declining ends this target. The early return skips the
                                    // clearing at the end, so the mark is cleared here.
                                    ServerDiscoveryCallback.ConnectionToTargetComplete(target);
                                    _retryingTarget = null;
                                    return;
                                }
                            }
                        }
                    }
                    // If the user uploaded a config file and it has errored
                    // offer a re-try or cancel option
                    if (ServerDiscoveryCallback.CurrentConnectionType.Type == ConnectionType.CONFIG)
                    {
                        // CONFIG connections get a retry-or-cancel dialog. A retry returns early,
                        // so _retryingTarget keeps whatever value it had.
                        var errorController = new CommunicationErrorDuringDiscoveryController(title, body);
                        if (errorController.GetRetryConnectionResponse())
                        {
                            ServerDiscoveryCallback.RetryConnection();
                            return;
                        }
                        else
                        {
                            // On cancel the target is completed, and control continues to the
                            // clearing at the end of the block.
                            ServerDiscoveryCallback.ConnectionToTargetComplete(target);
                        }
                    }
                    else
                    {
                        // Every connection type other than CONFIG records the error on the
                        // discovery callback before the multi-target check.
                        ServerDiscoveryCallback.SetTargetCommunicationError(target, title, body);
                        // Single-target connections end discovery on error; multi-target ones
                        // record the failure and move on to the next target.
                        if (ConnectionTypeInstance.IsMultiTarget(ServerDiscoveryCallback.CurrentConnectionType.Type))
                        {
                            // Once the user has chosen to ignore errors, later failures in the
                            // loop skip the dialog.
                            if (!ConnectionInstance.IgnoreErrors)
                            {
                                // canIgnore decides whether the dialog offers the ignore choice
                                // for this connection type.
                                bool canIgnore = ConnectionTypeInstance.CanIgnoreErrors(ServerDiscoveryCallback.CurrentConnectionType.Type);
                                ErrorModalResult result = AppRunner.DiscoveryError(title, body, canIgnore);
                                // A null result leaves IgnoreErrors unchanged, so the prompt
                                // appears again on the next failure.
                                if (result != null)
                                {
                                    ConnectionInstance.IgnoreErrors = result.IgnoreError;
                                }
                            }

                            // Cached credentials are dropped unless the user chose to ignore
                            // errors, so the next target in the loop prompts afresh instead of
                            // reusing ones that may have caused this failure.
                            if (!SingeltonBase<ConnectionHelper>.Instance.IgnoreErrors)
                            {
                                SingeltonBase<CredentialsHelper>.Instance.PreviousCredentials = null;
                            }

                            // The failure is reported through ConnectionHelper again just before
                            // the loop resumes.
                            SingeltonBase<ConnectionHelper>.Instance.ConnectionToTargetFailed(target);
                            LogInfo("Resuming target loop...");
                            // Multi-target discovery waits for this call; skipping it leaves the
                            // remaining targets unvisited.
                            ResumeTargetLoop();
                        }
                        else
                        {
                            // The ignore choice is fixed to false for single-target connections,
                            // and the dialog result is not read before the target is completed.
                            AppRunner.DiscoveryError(title, body, false);
                            ServerDiscoveryCallback.ConnectionToTargetComplete(target);
                        }
                    }
                }
                else if (CurrentError == ErrorCodes.PLOG_TARGET_ERROR_UNSUPPORTED_ALORITHMS)
                {
                    // Without a discovery callback, an unsupported-algorithms code completes the
                    // connection without a dialog.
                    ConnectionInstance.ConnectionToTargetComplete(target);
                }
                else
                {
                    // Every other error code shows the error's title and body as a target
                    // connection error.
                    AppRunner.TargetConnectionError(title, body);
                }
                // Cleared on every path that reaches the end, so only the early returns in the SSH
                // branch keep a retry target across calls.
                _retryingTarget = null;
            });
        }

        /// <summary>
        /// Blocks on the UI dialog. Quit is the initial value and is returned unless the dialog's
        /// answer replaces it.
        /// </summary>
        protected override DotNetPLog.MessageBoxPromptResultQuitContinue OnPromptToReallyQuitWhenCancelledErrantTarget()
        {
            LogInfo("OnPromptToReallyQuitWhenCancelledErrantTarget()");
            DotNetPLog.MessageBoxPromptResultQuitContinue response = DotNetPLog.MessageBoxPromptResultQuitContinue.Quit;
            AppRunner.Invoke(() =>
            {
                response = AppRunner.OpenQuitIfConnectionErrorDialog();
            });

            return response;
        }

        /// <summary>
        /// Same dialog and same Quit default as the non-list variant; only the log line differs.
        /// </summary>
        protected override DotNetPLog.MessageBoxPromptResultQuitContinue OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromList()
        {
            LogInfo("OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromList()");
            DotNetPLog.MessageBoxPromptResultQuitContinue response = DotNetPLog.MessageBoxPromptResultQuitContinue.Quit;
            AppRunner.Invoke(() =>
            {
                response = AppRunner.OpenQuitIfConnectionErrorDialog();
            });

            return response;
        }

        /// <summary>
        /// A null display name throws. The protocol chooses which credential fields are set after
        /// the prompt.
        /// </summary>
        protected override DotNetPLog.MessageBoxPromptResult OnPromptUserForCredentials(string targetDisplayName, DotNetPLog.TargetProtocol protocol, string cachedUsername, bool isPasswordCached)
        {
            if (targetDisplayName == null)
            {
                throw new ArgumentNullException("targetDisplayName");
            }
            LogInfo(String.Format("OnPromptUserForCredentials() targetDisplayName={0}, protocol={1}", targetDisplayName,
                protocol));

            CredentialsResponseModel response = null;

            // Credential prompts run synchronously on the UI thread; the collector thread waits
            // here for the answer.
            AppRunner.Invoke(()
                    => {
                // showSslWarning is read as is and nothing in this class resets it, so its value
                // applies to every credential prompt until it is changed.
                response = CredentialsInstance.GetCredentials(targetDisplayName, cachedUsername, isPasswordCached, showSslWarning);
                    });

            // A null response counts as a cancel, and the target is marked cancelled by display
            // name.
            if (response == null || response.Cancel)
            {
                // Marks the target cancelled by display name on the calling thread, after the
                // prompt has closed.
                ConnectionInstance.ConnectionToTargetCancelled(targetDisplayName);
                return Cancelled;
            }
            // Only SSH passes the sudo and su credentials; other protocols take user name and
            // password alone.
            if (protocol == TargetProtocol.SSH)
            {
                SetTargetCredentials(response.UserName, response.Password, response.SudoPassword, response.suUsername, response.suPassword);
            }
            else
            {
                SetTargetCredentials(response.UserName, response.Password);
            }

            return Success;
        }

        /// <summary>
        /// Unlike OnPromptUserForCredentials, this prompt switches CredentialsHelper to Sudo first
        /// and requires a discovery callback.
        /// </summary>
        protected override DotNetPLog.MessageBoxPromptResult OnPromptUserForSudoPassword(string targetDisplayName, bool isSudoPasswordCached)
        {
            if (targetDisplayName == null)
            {
                throw new ArgumentNullException("targetDisplayName");
            }
            LogInfo(String.Format("OnPromptUserForSudoPassword() targetDisplayName={0}", targetDisplayName));

            CredentialsResponseModel response = null;

            // Without a discovery callback no dialog is shown and the null response is returned as
            // Cancelled.
            if (ServerDiscoveryCallback != null)
            {
                AppRunner.Invoke(()
                    => {
                        CredentialsInstance.SetCurrentConnection(CredentialTypes.Sudo);
                        response =
                            CredentialsInstance.GetCredentials(targetDisplayName, String.Empty, isSudoPasswordCached);
                    });
            }

            if (response == null || response.Cancel)
            {
                return Cancelled;
            }

            // The second argument is true only when no password came back.
            bool savePassword = response.Password == null;
            SetTargetSudoPassword(response.Password, savePassword);

            return Success;
        }

        /// <summary>
        /// Requested with an empty target name; the answer is set through the same
        /// SetTargetCredentials call used for ordinary targets.
        /// </summary>
        protected override DotNetPLog.MessageBoxPromptResult OnPromptUserForActiveDirectoryCredentials(string cachedUsername, bool passwordIsCached)
        {
            LogInfo("OnPromptUserForActiveDirectoryCredentials()");

            CredentialsResponseModel response = null;

            if (ServerDiscoveryCallback != null)
            {
                AppRunner.Invoke(() =>
                {
                    CredentialsInstance.SetCurrentConnection(CredentialTypes.ActiveDirectory);
                    response = CredentialsInstance.GetCredentials(string.Empty, cachedUsername, passwordIsCached);
                });
            }

            if (response == null || response.Cancel)
            {
                return Cancelled;
            }
            else
            {
                SetTargetCredentials(response.UserName, response.Password);
                return Success;
            }
        }

        /// <summary>
        /// Switches CredentialsHelper to UnityService and asks with no cached name and no cached
        /// password; unlike the sudo and AD prompts it does not need a discovery callback.
        /// </summary>
        public override MessageBoxPromptResult OnPromptUserForUnityServicePassword(String targetDisplayName)
        {
            LogInfo(String.Format("OnPromptUserForUnityServicePassword() targetDisplayName={0}", targetDisplayName));

            CredentialsResponseModel response = null;

            AppRunner.Invoke(() =>
            {
                CredentialsInstance.SetCurrentConnection(CredentialTypes.UnityService);
                response = CredentialsInstance.GetCredentials(targetDisplayName, string.Empty, false);
            });

            if (response == null || response.Cancel)
            {
                return Cancelled;
            }

            SetUnityServicePassword(response.Password);

            return Success;
        }

        /// <summary>
        /// Uses Invoke, so the caller waits until the error has been shown. Without a callback the
        /// error is only logged.
        /// </summary>
        protected override void OnDisplayActiveDirectorySearchFatalError(string title, string body)
        {
            LogInfo(String.Format("OnDisplayActiveDirectorySearchFatalError() title=\"{0}\" body=\"{1}\"", title, body));
            if (ServerDiscoveryCallback != null)
            {
                AppRunner.Invoke(() =>
                {
                    ServerDiscoveryCallback.ShowAdSearchError(title, body);
                });
            }
        }

        protected override void OnActiveDirectoryScanComplete(ActiveDirectoryScanResults scanResults)
        {
            LogInfo("OnActiveDirectoryScanComplete()");
            // Null or empty results are logged and not displayed; otherwise they are stored on the
            // callback before the display call.
            if (ServerDiscoveryCallback != null && scanResults != null && scanResults.Servers != null &&
                scanResults.Servers.Length > 0)
            {
                AppRunner.Invoke(() =>
                {
                    ServerDiscoveryCallback.UpdateScanResults(scanResults);
                    ServerDiscoveryCallback.DisplayAdScanResults();
                });
            }
        }

        /// <summary>
        /// Unlike the scan-complete handler, the results are passed on even when null or empty, and
        /// nothing is displayed.
        /// </summary>
        protected override void OnActiveDirectoryAutoConnectComplete(ActiveDirectoryScanResults scanResults)
        {
            LogInfo("OnActiveDirectoryAutoConnectComplete()");

            AppRunner.Invoke(() =>
            {
                if (ServerDiscoveryCallback != null)
                {
                    ServerDiscoveryCallback.UpdateScanResults(scanResults);
                }
            });
        }

        protected override DotNetPLog.MessageBoxPromptResultOkCancel OnEvtetoClusterSelection(Target target, EvtetoClusterDescriptor[] clusters)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (clusters == null)
            {
                throw new ArgumentNullException("clusters");
            }

            // A null target or cluster array throws before this log line.
            LogInfo(String.Format("OnEvtetoClusterSelection() tareget={0}", target.Name));

            // Cancel stays the result when no discovery callback is attached.
            DotNetPLog.MessageBoxPromptResultOkCancel intent = DotNetPLog.MessageBoxPromptResultOkCancel.Cancel;
            if (ServerDiscoveryCallback != null)
            {
                AppRunner.Invoke(() =>
                {
                    // In automatic mode every cluster is accepted without asking; with no
                    // discovery callback the result stays Cancel.
                    if (AppRunner.Settings.CollectorMode != Utility.Classes.CollectorMode.Automatic)
                    {
                        intent = ServerDiscoveryCallback.DisplayEvtetoClusterDescriptorsForSelection(clusters);
                    }
                    else
                    {
                        intent = MessageBoxPromptResultOkCancel.Ok;
                    }
                });
            }

            return intent;
        }

        protected override bool OnEvtetoTargetRequiresClientSslCertificate(Target target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            LogInfo(String.Format("OnEvtetoTargetRequiresClientSslCertificate() target={0}", target.Name));

            // Any choice other than NONE applies the certificate setting and retries the
            // connection, and true is returned even if the dialog choice left nothing loaded.
            if (ServerDiscoveryCallback != null)
            {
                // The options dialog is called directly on the calling thread, not through
                // AppRunner.Invoke.
                var option = ServerDiscoveryCallback.DisplayEvtetoSslCertificateOptions(target);

                switch (option)
                {
                    case EvtetoSslCertificateOption.NONE:
                        return false;

                    case EvtetoSslCertificateOption.WINDOWS_CERT_STORE:
                        EvtetoShowWindowsCredentialStoreAndLetUserPickSslClientCert(target);
                        break;

                    case EvtetoSslCertificateOption.CHOOSE_FILES:
                        // The file dialog's result goes straight to the loader, with no check here
                        // for an empty selection.
                        EvtetoLoadSslCertsFromFilenames(target, UtilityHelper.OpenFileDialog());
                        break;

                    case EvtetoSslCertificateOption.CLEAR:
                        SetEvtetoTargetDoNotUseClientSslCert(target);
                        break;
                }
                // Runs for every option except NONE, after the chosen certificate setting has been
                // applied.
                EvtetoRetryConnectionAfterSettingCerts(target);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The range dialog's result is all this returns: Success or Cancelled. begin and duration
        /// are handed to SetDateTimeRange.
        /// </summary>
        public override MessageBoxPromptResult OnPromptForUnityArchiveRange(string targetDisplayName, DateTime begin, TimeSpan duration)
        {
            bool cancelled = false;

            AppRunner.Invoke(() =>
            {
                // SetDateTimeRange returns true when the user cancelled, so the meaning is
                // inverted below.
                cancelled = UtilityHelper.SetDateTimeRange(begin, duration);
            });

            if (!cancelled)
            {
                return Success;
            }
            else
            {
                return Cancelled;
            }
        }
        #endregion TargetManager Handlers

        /// <summary>
        /// This is possible because the while collecting the Guest VM information this process
        /// will generate a event.  This is the handler for when a event has been generated as a result
        /// of the data.UpdateInterval
        /// </summary>
        private bool AddCapturedVMInformation(string jsonPayload)
        {
            // Incremented on the callback thread and read inside the UI block, so the shown count
            // may already include later VMs.
            GuestVMsCaptured++;
            // The UI update is skipped when no controller is set, but the count still grows.
            AppRunner.BeginInvoke(() =>
            {
                CollectorRunController?.UpdateProgressVMPerformance(GuestVMsCaptured);
            });
            // Always returns true; the payload is not parsed here.
            return true;
        }

        /// <summary>
        /// This triggers the back call
        /// </summary>
        protected override void OnTarget2GenericCallback(Target target, string topic, string jsonPayload)
        {
            // Any exception, such as malformed JSON or a payload without eventName, is written to
            // AppRunner.Trace and the event is dropped.
            try
            {
                // Parsed as dynamic, so eventName and data are looked up by name at run time.
                dynamic objectPayload = JsonConvert.DeserializeObject<dynamic>(jsonPayload);

                // VM events only update the counter and are not forwarded; every other event name,
                // including WmiServer, reaches Target2GenericCallback on the UI thread.
                switch (objectPayload["eventName"].ToString())
                {
                    case "VmVirtualMachine":
                        // Only the data field is passed on, and the return skips the forwarding
                        // below.
                        AddCapturedVMInformation(objectPayload["data"].ToString());
                        return;
                    case "WmiServer":
                        break;
                }

                // The original JSON string, not the parsed object, is forwarded, together with the
                // topic.
                AppRunner.BeginInvoke(() =>
                {
                    Target2GenericCallback?.Invoke(topic, jsonPayload);
                });
            }catch (Exception exception)
            {
                AppRunner.Trace.Error("OnTarget2GenericCallback", exception);
            }
        }

        /// <summary>
        /// Null responses and unknown statuses both map to Failed; the download URL is passed on
        /// for every non-null response.
        /// </summary>
        public override void OnGetCollectorInfoResponse(DotNetPLog.DotNetPLog.GetCollectorInfoResponse response)
        {
            // Initial is only a starting value; every path below replaces it.
            SoftwareUpdateManagerResponse.CheckStatus status = SoftwareUpdateManagerResponse.CheckStatus.Initial;
            var url = string.Empty;

            if (response == null)
            {
                status = SoftwareUpdateManagerResponse.CheckStatus.Failed;
            }
            else
            {
                // The URL is taken whatever the status, including ERROR.
                url = response.DownloadUrl;

                // Example: NEW_VERSION_AVAILABLE yields NewVersion with the response's URL, and
                // ERROR yields Failed with its URL still passed on.
                switch (response.Status)
                {
                    case GetCollectorInfoResponse.STATUS.ERROR:
                        status = SoftwareUpdateManagerResponse.CheckStatus.Failed;
                        break;

                    case GetCollectorInfoResponse.STATUS.NEW_VERSION_AVAILABLE:
                        status = SoftwareUpdateManagerResponse.CheckStatus.NewVersion;
                        break;

                    case GetCollectorInfoResponse.STATUS.LATEST_VERSION:
                        status = SoftwareUpdateManagerResponse.CheckStatus.LatestVersion;
                        break;

                    default:
                        status = SoftwareUpdateManagerResponse.CheckStatus.Failed;
                        break;
                }
            }

            // Called without a null check, so OnGetCollectorInfoCallback must be set before an
            // update check is started.
            OnGetCollectorInfoCallback(
                new SoftwareUpdateManagerResponse()
                {
                    VersionStatus = status,
                    DownloadUrl = url
                }
            );
        }

        #endregion Implementation
    }
}
