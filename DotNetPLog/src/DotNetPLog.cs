/*
 * Wraps a native collector library behind an abstract base class: the constructor starts the
 * library, and InitializeTargetManager hands it one delegate per event, which native code later
 * calls on the abstract or virtual On… members a subclass supplies. Public methods check their
 * arguments, then forward commands to native. On the way in, bools become 0/1 ints, SecureStrings
 * become short-lived unmanaged copies, and string arrays become native string lists that are freed
 * after the call. Native handles for targets, machines and devices become managed Target, Server
 * and Disk objects, cached in dictionaries keyed by handle or id, so repeated callbacks reuse the
 * same objects. The required order is: construct, call InitializeTargetManager before any
 * callbacks are expected, and call WaitUntilTargetManagerIsShutdown last; that call blocks until
 * the shutdown callback signals a shared event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DotNetPLog
{
    /// <summary>
    /// A front end subclasses this type. The abstract On… members are handlers it must supply, and
    /// the virtual On… members are optional hooks whose empty or CANCEL defaults apply when not
    /// overridden. One instance holds the target, server and disk caches and every delegate native
    /// code calls back into, so that instance has to outlive the target manager. The class is
    /// excluded from code coverage measurement.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage()]
    public abstract class DotNetPLog
    {
        /// <summary>
        /// This is the name of the custom target property that FetchTarget reads to turn on guest
        /// VM performance capture.
        /// </summary>
        public const string GuestVMPerfProperty = "GuestVMPerformance";
        /// <summary>
        /// The answers a subclass gives from its prompt callbacks.
        /// </summary>
        protected const MessageBoxPromptResult Success = MessageBoxPromptResult.OK;
        /// <summary>
        /// The callback wrappers return these enum values to native as ints, so their numeric
        /// values are what native actually reads. Changing the enum numbering changes the answers
        /// native sees.
        /// </summary>
        protected const MessageBoxPromptResult Cancelled = MessageBoxPromptResult.CANCEL;
        #region protected abstract methods
        /// <summary>
        /// Wrapped in an UnhandledExceptionHandler delegate in the constructor and passed to
        /// InitializePLogLibrary. It can therefore be called even if InitializeTargetManager is
        /// never called.
        /// </summary>
        protected abstract void OnUnhandledException();
        /// <summary>
        /// Called from OnNewDeviceCallback with the owning target and the array built for one
        /// native device batch. Each non-null Disk already points to its Server, and that Server
        /// already lists the disk.
        /// </summary>
        protected abstract void OnDisksDiscovered(Target target, Disk[] disks);
        /// <summary>
        /// Receives one report for each native poll-results callback. OnNewPollResultsCallback has
        /// already mapped the web-service and target statuses before this runs.
        /// </summary>
        protected abstract void OnTargetProgressReport(TargetProgressReport report);
        /// <summary>
        /// errorType is the native integer code cast straight to the enum, so an unknown code
        /// arrives as an unnamed enum value. The native error handle is dropped before this handler
        /// is called.
        /// </summary>
        protected abstract void OnTargetManagerFatalError(TargetManagerErrorType errorType, string title, string body);
        /// <summary>
        /// The answer is cast to int by OnRunFromPreviouslyInstalledConfigCallback and returned to
        /// native as its decision.
        /// </summary>
        protected abstract MessageBoxPromptResult OnRunFromPreviouslyInstalledConfig();
        /// <summary>
        /// Both quit prompts return a quit-or-continue value that goes back to native as an int.
        /// Native decides which of the two prompts it raises.
        /// </summary>
        protected abstract MessageBoxPromptResultQuitContinue OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromList();
        protected abstract MessageBoxPromptResultQuitContinue OnPromptToReallyQuitWhenCancelledErrantTarget();
        /// <summary>
        /// The four connecting handlers are skipped for a target once its
        /// WasConnectionCancelledByUser flag is set, because each private wrapper checks that flag
        /// first.
        /// </summary>
        protected abstract void OnConnectingToTarget(Target target);
        protected abstract void OnConnectingToTargetComplete(Target target, bool isError);
        protected abstract void OnConnectingToTargetCancelled(Target target);
        protected abstract void OnConnectingToTargetProgressUpdate(Target target, string display, int stage, int total);
        /// <summary>
        /// protocol is the native int cast to TargetProtocol, and isPasswordCached is true for any
        /// nonzero native flag. The return value carries only the choice. In this class,
        /// credentials reach native only through SetTargetCredentials.
        /// </summary>
        protected abstract MessageBoxPromptResult OnPromptUserForCredentials(string targetDisplayName,
            TargetProtocol protocol, string cachedUsername, bool isPasswordCached);
        /// <summary>
        /// isSudoPasswordCached is true for any nonzero native flag. In this class, the sudo
        /// password itself reaches native only through SetTargetSudoPassword.
        /// </summary>
        protected abstract MessageBoxPromptResult OnPromptUserForSudoPassword(string targetDisplayName, bool isSudoPasswordCached);
        /// <summary>
        /// Returning true makes the wrapper answer 1 to native, and false answers 0. A zero target
        /// handle gets 0 without this handler being called.
        /// </summary>
        protected abstract bool OnEvtetoTargetRequiresClientSslCertificate(Target target);
        /// <summary>
        /// The handler may change Selected on the descriptors. Those changes reach native only when
        /// the result, cast to int, is 1. See OnEvtetoClusterSelectionCallback.
        /// </summary>
        protected abstract MessageBoxPromptResultOkCancel OnEvtetoClusterSelection(Target target, EvtetoClusterDescriptor[] clusters);
        /// <summary>
        /// The returned string is marshalled back to native as the folder choice. reason is the
        /// native int cast directly to NewTempFolderReason.
        /// </summary>
        protected abstract string OnNeedToPickNewTempFolder(NewTempFolderReason reason, string title, string body);
        /// <summary>
        /// Bound straight to the native web-service-failed delegate with no managed wrapper, so
        /// title and body arrive exactly as marshalled from UTF-16.
        /// </summary>
        protected abstract void OnIokitFileCreatedButWebServiceFailed(string title, string body);
        /// <summary>
        /// cachedUsername comes straight from native. passwordIsCached is true for any nonzero
        /// native flag, and the result goes back to native as an int.
        /// </summary>
        protected abstract MessageBoxPromptResult OnPromptUserForActiveDirectoryCredentials(string cachedUsername, bool passwordIsCached);
        /// <summary>
        /// Bound straight to the native delegate like OnIokitFileCreatedButWebServiceFailed, with
        /// no managed wrapper around it.
        /// </summary>
        protected abstract void OnDisplayActiveDirectorySearchFatalError(string title, string body);
        /// <summary>
        /// The results passed here carry the native list in Handle. They can drive
        /// StartAutoConnectToActiveDirectorySystems until the next ScanActiveDirectory call zeroes
        /// that handle.
        /// </summary>
        protected abstract void OnActiveDirectoryScanComplete(ActiveDirectoryScanResults scanResults);
        /// <summary>
        /// The results passed here always have a zero Handle. Entries whose connection was
        /// attempted and did not fail carry ConnectedTarget.
        /// </summary>
        protected abstract void OnActiveDirectoryAutoConnectComplete(ActiveDirectoryScanResults scanResults);
        /// <summary>
        /// Unlike the connecting handlers, this is called even for a target the user has cancelled,
        /// because its wrapper checks only for a zero handle.
        /// </summary>
        protected abstract void OnCommunicationErrorDuringCollectorRun(Target target);
        /// <summary>
        /// Skipped for cancelled targets and for a zero target handle. The native code is passed
        /// through unchanged.
        /// </summary>
        protected abstract void OnCommunicationErrorDuringDiscovery(Target target, string title, string body, int code);
        #endregion
        #region P/Invokes from PLogDll.dll
#pragma warning disable S1192 // String literals should not be duplicated

        /// <summary>
        /// Native test entry used only by AsyncCallTest. The callback can run after this call
        /// returns, which is why AsyncCallTest pins the delegate with a GCHandle.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void async_call(OnTaskComplete onTaskComplete);

        /// <summary>
        /// Exposed without an instance through the static DumpCppStack.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "DumpCppStack", CallingConvention = CallingConvention.Cdecl)]
        static extern private void DumpCppStackInternal();

        /// <summary>
        /// Must be the first native call. The constructor makes it, and pTrace may be IntPtr.Zero
        /// when no trace was supplied.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void InitializePLogLibrary(UnhandledExceptionHandler handler,
            [MarshalAs(UnmanagedType.LPWStr)] string applicationName,
            [MarshalAs(UnmanagedType.LPWStr)] string applicationVersion,
            IntPtr pTrace);

        /// <summary>
        /// Reached only through InitializeThread. This class keeps no state about it, so pairing it
        /// with the shutdown call is left to callers.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void InitializePLogThread();

        /// <summary>
        /// Reached only through ShutdownThread, with no state checks on the managed side.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void ShutdownPLogThread();

        /// <summary>
        /// Called only from ShutdownTargetManager, which does not look at _isInitialized.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void CloseTargetManager();

        /// <summary>
        /// Takes the run flags, two list file names and every callback by position. The public
        /// InitializeTargetManager passes its delegate fields in exactly this order.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void InitializeTargetManager(int runFlags,
            [MarshalAs(UnmanagedType.LPWStr)] string wmiList,
            [MarshalAs(UnmanagedType.LPWStr)] string sshList,
            OnTargetManagerFatalErrorHandler onTargetManagerFatalErrorHandler,
            OnTargetManagerShutdownHandler onTargetManagerShutdownHandler,
            OnTargetManagerCollectorRunCompletedHandler onTargetManagerCollectorRunCompleted,
            OnNewDeviceHandler onNewDeviceHandler,
            OnNewPollResultsHandler newPollResultsHandler,
            OnRunFromPreviouslySavedConfigHandler onRunFromPreviouslySavedConfig,
            OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListHandler onPromptToReallyQuitWhenCancelledErrantTargetInRunFromList,
            OnPromptToReallyQuitWhenCancelledErrantTargetHandler onPromptToReallyQuitWhenCancelledErrantTarget,
            OnConnectingToTargetHandler onConnectingToTarget,
            OnConnectingToTargetChangedHandler onConnectingToTargetChanged,
            OnConnectingToTargetCompleteHandler onConnectingToTargetComplete,
            OnConnectingToTargetCancelledHandler onConnectingToTargetCancelled,
            OnConnectingToTargetProgressUpdateHandler onConnectingToTargetProgressUpdate,
            OnPromptUserForCredentialsHandler onPromptUserForCredentials,
            OnPromptUserForSudoPasswordHandler onPromptUserForSudoPasswordHandler,
            OnCommunicationErrorDuringCollectorRunHandler onCommunicationErrorDuringCollectorRunHandler,
            OnEvtetoTargetRequiresClientSslCertificateHandler onEvtetoRequiresClientSslCertificate,
            OnCommunicationErrorDuringDiscoveryHandler onCommunicationErrorDuringDiscoveryHandler,
            OnDuplicateTargetDuringDiscovery onDuplicateTargetDuringDiscovery,
            OnEvtetoClusterSelectionHandler onEvtetoClusterSelection, OnOnNeedNewTempFolder onOnNeedNewTempFolder,
            OnWebServiceFailed onWebServiceFailed, OnPromptUserForADCredentials onPromptUserForADCredentials,
            OnDisplayADErrorMessage onDisplayADErrorMessage, OnADScanComplete onADScanComplete,
            OnAdAutoAddTargetsComplete onAdAutoAddTargetsComplete, OnStartingCollectorRun onStartingCollectorRun,
            OnSiokitPackageFileProgressType onSiokitPackageFileProgress,
            OnSiokitPackageFileCompleteType onSiokitPackageFileComplete,
            OnSiokitPackageFileErrorType onSiokitPackageFileError,
            OnUploaderWebApiProgressType onUploaderWebApiProgress,
            OnUploaderWebApiCompleteType onUploaderWebApiComplete,
            OnUploaderWebApiErrorType onUploaderWebApiError,
            OnPromptUserForUnityServicePasswordType onPromptUserForUnityServicePassword,
            OnPromptForUnityArchiveRangeType onPromptForUnityArchiveRangeType,
            OnGetCollectorInfoResponseType onGetCollectorInfoResponseType,
            OnInventorySavedType onInventorySaved,
            OnTarget2GenericCallbackInternal onTarget2GenericCallbackInternal
            );

        /// <summary>
        /// EntryPoint names the native export exactly as it is spelled there. The managed method
        /// name is independent of it.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "SetAnoymize", CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetAnoymizeInternal(bool anonymize);

        /// <summary>
        /// Returns an int. GetAnonymize treats only a value of 1 as true.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "GetIsAnonymized", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetAnonymizeInternal();

        /// <summary>
        /// The flag string is marshalled as UTF-16. The public wrapper rejects null before this
        /// call.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "SetTestFlag", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetTestFlagInternal([MarshalAs(UnmanagedType.LPWStr)] string testFlag);

        /// <summary>
        /// The result counts as set only when it equals 1. The parameter name here does not affect
        /// marshalling.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "IsTestFlagSet", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsTestFlagSetInternal([MarshalAs(UnmanagedType.LPWStr)] string langCode);

        /// <summary>
        /// Receives a UTF-16 path. SetTheWorkingDirectory rejects null first.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "ChangeWorkingDirectory", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void ChangeWorkingDirectoryInternal([MarshalAs(UnmanagedType.LPWStr)] string path);

        /// <summary>
        /// save is 1 or 0, converted from the bool in ToggleConfigFile.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "ToggleConfigFile", CallingConvention = CallingConvention.Cdecl)]
        static extern private void ToggleConfigFileInternal(int save);

        /// <summary>
        /// SetLanguageCode calls this before the managed Strings table is overridden with the same
        /// code.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetLanguage([MarshalAs(UnmanagedType.LPWStr)] string langCode);

        /// <summary>
        /// Starts the version check. The outcome is read in OnGetCollectorInfoResponseInternal
        /// through IsCollectorLatest and the download page URL.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "BeginAutoCheckForNewerCollector", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void BeginAutoCheckForNewerCollectorInternal([MarshalAs(UnmanagedType.LPWStr)] string collectorType,
            [MarshalAs(UnmanagedType.LPWStr)] string collectorVersion);

        [DllImport("PLogDll.dll", EntryPoint = "GetListPtrForCollectorInfos", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetListPtrForCollectorInfosInternal();

        /// <summary>
        /// Read only after a status other than 1 arrives. Only a result of exactly 1 means this is
        /// the latest collector.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "IsCollectorLatest", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsCollectorLatestInternal();

        /// <summary>
        /// Read only when IsCollectorLatest did not return 1. A zero pointer gives a null
        /// DownloadUrl.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "GetUrlForLatestCollectorDownloadPage", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetUrlForLatestCollectorDownloadPageInternal();

        /// <summary>
        /// Device lists are walked by count and index. Each index yields a handle that
        /// GetDeviceFromHandle copies into a DeviceStruct.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetCountOfNewDevices(IntPtr newDeviceListPtr);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetNewDeviceHandleFromList(IntPtr newDeviceListPtr, int index);

        /// <summary>
        /// Fills deviceStruct in place, so its managed layout must match the native struct field
        /// for field.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetDeviceFromHandle(IntPtr devicePtr, ref DeviceStruct deviceStruct);

        /// <summary>
        /// Takes an array of device handles and its length. RemoveDisks builds the array in the
        /// order of the disks passed to it.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void RemoveDevices(IntPtr[] targetPtr, int len);

        /// <summary>
        /// Fills a MachineStruct in place. OnNewDeviceCallback calls it only the first time a
        /// machine pointer is seen.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetMachineFromHandle(IntPtr machinePtr, ref MachineStruct machineStruct);

        /// <summary>
        /// Network interfaces are read by index from 0 up to the count given by
        /// GetNumberOfNetworkInterfaces.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetNetworkInterfaceByIndex(IntPtr machinePtr, int index, ref NetworkInterfaceStruct networkInterfaceStruct);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetNumberOfNetworkInterfaces(IntPtr machinePtr);

        /// <summary>
        /// Returns a UTF-16 string pointer converted with MarshalString. FetchTarget reads it on
        /// creation, and the device and connection-complete callbacks read it again.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetTargetName(IntPtr targetPtr);

        /// <summary>
        /// OnNewPollResultsCallback maps a status of 4 or 5 to TARGET_ERROR.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetTargetStatus(IntPtr targetPtr);

        /// <summary>
        /// Cast directly to TargetProtocolType in FetchTarget, so the numbering must match.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetTargetProtocol(IntPtr targetPtr);

        /// <summary>
        /// Nonzero means the target is the local system. GetLocalTargetCount and
        /// GetRemoteTargetCount use the cached result of this call.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsTargetLocal(IntPtr targetPtr);

        /// <summary>
        /// Native targets are enumerated by count and index. A zero handle at an index is skipped
        /// by every managed caller.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetNumberOfTargets();

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetTargetAt(int index);

        /// <summary>
        /// Clears only native targets. ResetTargetsForNewGartaTroAssetSelection clears the managed
        /// server maps next.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void ClearAllTargets();

        /// <summary>
        /// Adds the local machine. No managed Target exists until a callback or GetTargets meets
        /// its handle.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddLocalSystem();

        /// <summary>
        /// address is UTF-16. protocol and options are the enum integers, and propertyMapPtr comes
        /// from CreatePropertyMap.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddRemoteTargetServer(string address, int protocol, int options, IntPtr propertyMapPtr);

        /// <summary>
        /// AddRemoteTarget creates one map per call, fills it with AddPropertyToPropertyMap and
        /// hands it to AddRemoteTargetServer. The pointer is not used again on the managed side.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr CreatePropertyMap();

        /// <summary>
        /// Attaches a name and value to a live target handle. AddCustomPropertyToTarget rejects
        /// nulls and zero handles first.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		static extern private void AddCustomPropertyToTargetInternal(IntPtr targetPtr, string name, string value);
        
        /// <summary>
        /// Returns a UTF-16 pointer, or zero when the property is missing. GetPropertyFromTarget
        /// turns it into a bool.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetCustomPropertyFromTarget(IntPtr targetPtr, string name);

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddPropertyToPropertyMap(IntPtr propertyMapPtr, string name, string value);

        /// <summary>
        /// CancelTargetConnection calls this and does not read the int result.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int CancelConnection(IntPtr targetPtr);

        /// <summary>
        /// durationTicks is a TimeSpan tick count. StartCapture converts it with a direct cast.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void BeginCapture(bool useWebService, bool includeApps, ulong durationTicks);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void CancelCapture();

        /// <summary>
        /// Read once per poll callback. 0 maps to not used, 1 to connected, and anything else to
        /// dropped.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetWebServiceStatus();

        /// <summary>
        /// Poll results are tied to one target. OnNewPollResultsCallback requires that target to be
        /// in _targets already.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetTargetFromPollResults(IntPtr pollResultsPtr);

        /// <summary>
        /// The disk, machine and network poll-result readers are declared here, but
        /// OnNewPollResultsCallback reads only the target and statuses from a poll.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetNumberOfDevicePollResults(IntPtr pollResultsPtr);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetDiskPollResultByIndex(IntPtr pollResultsPtr, int index, ref DiskPollResultStruct diskPollResultStruct);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetNumberOfMachinePollResults(IntPtr pollResultsPtr);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetMachinePollResultByIndex(IntPtr pollResultsPtr, int index, ref MachinePollResultStruct machinePollResultStruct);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetNumberOfNetworkPollResults(IntPtr pollResultsPtr);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetNetworkPollResultByIndex(IntPtr pollResultsPtr, int index, ref NetworkPollResultStruct networkPollResultStruct);

        /// <summary>
        /// Returns ticks, which OnNewPollResultsCallback casts to long for a TimeSpan.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private ulong GetTimeRemainingInCollection();

        /// <summary>
        /// GetCRName turns a zero pointer from this call into an empty string.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetCollectorRunName();

        /// <summary>
        /// reuseManifest is 1 or 0. Progress, completion and errors come back through the
        /// package-file delegates registered at initialization.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "BeginCreatingSiokitPackageFile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void BeginCreatingSiokitPackageFileInternal(string filename, int reuseManifest);

        [DllImport("PLogDll.dll", EntryPoint = "CleanManifest", CallingConvention = CallingConvention.Cdecl)]
        static extern private void CleanManifestInternal();

        [DllImport("PLogDll.dll", EntryPoint = "CancelSiokitPackage", CallingConvention = CallingConvention.Cdecl)]
        static extern private void CancelSiokitInternal();

        /// <summary>
        /// The native string list is created here, filled one string at a time and freed by the
        /// caller. Every import method and UploadSiokits follows that order inside try/finally.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "CreateStringList", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr CreateStringListInternal();

        [DllImport("PLogDll.dll", EntryPoint = "AddStringToList", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddStringToListInternal(IntPtr list, string str);

        [DllImport("PLogDll.dll", EntryPoint = "FreeStringList", CallingConvention = CallingConvention.Cdecl)]
        static extern private void FreeStringListInternal(IntPtr list);

        /// <summary>
        /// Reads entry index as a UTF-16 pointer. OnInventorySavedInternal walks indexes from 0 to
        /// the list size.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "GetStringListValue", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetStringListValueInternal(IntPtr list, int index);

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetStringListSize(IntPtr list);

        /// <summary>
        /// Takes a filled string list and a project name. The managed caller frees the list as soon
        /// as this returns.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "UploadSiokits", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void UploadSiokitsInternal(IntPtr stringList, string projectName);

        /// <summary>
        /// Forwarded unchanged by InvalidateMachinesAndDevices. The managed caches are not touched.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "InvalidateMachinesAndDevices", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void InvalidateMachinesAndDevicesInternal();

        /// <summary>
        /// Starts the upload of captured data. The delegates for uploader progress, completion and
        /// errors report back from native.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "BeginUploadingTargetDataToWebApi", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void BeginUploadingTargetDataToWebApiInternal(string projectName);

        [DllImport("PLogDll.dll", EntryPoint = "PauseUpload", CallingConvention = CallingConvention.Cdecl)]
        static extern private void PauseUploadInternal();

        [DllImport("PLogDll.dll", EntryPoint = "ResumeUpload", CallingConvention = CallingConvention.Cdecl)]
        static extern private void ResumeUploadInternal();

        [DllImport("PLogDll.dll", EntryPoint = "CancelUpload", CallingConvention = CallingConvention.Cdecl)]
        static extern private void CancelUploadInternal();

        /// <summary>
        /// The import entries take a main file name plus a native string list, a list alone, or a
        /// single file name, depending on the target kind. Each is reached only through its public
        /// wrapper.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "AddVmax1_2Target", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		static extern private void AddVmax1_2TargetInternal(string symapidbbinFilename, IntPtr telemetryFiles);
		
        [DllImport("PLogDll.dll", EntryPoint = "AddVmax3Target", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddVmax3TargetInternal(string symapidbbinFilename, IntPtr dcfgzFiles);
		
        [DllImport("PLogDll.dll", EntryPoint = "AddHitachiTarget", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddHitachiTargetInternal(IntPtr collectedFiles);

        [DllImport("PLogDll.dll", EntryPoint = "AddVnxTarget", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddVnxTargetInternal(string spCollectZipFilename, IntPtr narFiles);

        [DllImport("PLogDll.dll", EntryPoint = "AddAvamarTarget", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		static extern private void AddAvamarTargetInternal(string sqlgzFilename);

        [DllImport("PLogDll.dll", EntryPoint = "AddCommvaultTarget", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddCommvaultTargetInternal(string dmpFilename);

        [DllImport("PLogDll.dll", EntryPoint = "AddVeeamTarget", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddVeeamTargetInternal(string dmpFilename);

        [DllImport("PLogDll.dll", EntryPoint = "AddNetbackupTarget", CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddNetbackupTargetInternal(IntPtr netbackupFiles);

        [DllImport("PLogDll.dll", EntryPoint = "AddNetworkerTarget", CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddNetworkerTargetInternal(IntPtr networkerFiles);

        [DllImport("PLogDll.dll", EntryPoint = "AddTsmTarget", CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddTsmTargetInternal(IntPtr tsmFiles);

        /// <summary>
        /// Receives a pointer to an unmanaged UTF-16 copy that SetUnityServicePassword zeroes and
        /// frees right after the call.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "SetUnityServicePassword", CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetUnityServicePasswordInternal(IntPtr password);

        /// <summary>
        /// begin and end are raw tick counts taken from a DateTime and a TimeSpan.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "SetUnityArchiveRange", CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetUnityArchiveRangeInternal(long begin, long end);

        /// <summary>
        /// Adds a target described by a type name and a JSON configuration string, both UTF-16.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "AddTargetV2", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void AddTargetV2Internal(string targetTypeName, string jsonConfiguration);

        /// <summary>
        /// A zero targetPtr is sent when DoTarget2GenericMethod gets a null target.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "DoTarget2GenericMethod", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void DoTarget2GenericMethodInternal(IntPtr targetPtr, string jsonPayload);

        /// <summary>
        /// Only valid after InitializePLogLibrary, as the constructor comment notes. LogInfo and
        /// LogError both route through it.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void TraceInfo([MarshalAs(UnmanagedType.LPWStr)] string msg);

        /// <summary>
        /// Nonzero means the meta information is loaded. IsMetaValid converts the result to a bool.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsMetaInitialized();

        /// <summary>
        /// Returns DateTime ticks, which GetMetaClientCertExpirationDate reads as UTC.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private long GetClientCertExpiration();

        /// <summary>
        /// The meta string getters return UTF-16 pointers. Their public wrappers turn zero into
        /// null.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaFirstName();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaLastName();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaCompany();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaWebServiceUrl();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaAppUrl();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaManagedFirstName();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaManagedLastName();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaManagedCompany();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaManagedEmail();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaCollectorId();

        /// <summary>
        /// Returned unchanged as an IntPtr by GetMetaFileRsaKey.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaRsaKey();

        /// <summary>
        /// The meta flag queries return ints, and their public wrappers treat any nonzero value as
        /// true.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsDemoCollector();

        [DllImport("PLogDll.dll", EntryPoint = "IsOemRestricted", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsOemRestrictedInternal();

        [DllImport("PLogDll.dll", EntryPoint = "IsUnregisteredUser", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsUnregisteredUserInternal();

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsLogo();

        /// <summary>
        /// Declared for a native toggle check. IsFeatureToggleEnabled answers from
        /// MetaConfiguration instead of calling this.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "IsFeatureToggleEnabled", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsFeatureToggleEnabledInternal(string featureName);

        [DllImport("PLogDll.dll", EntryPoint = "GetMetaSetting", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaSettingInternal(string settingName);
        
        /// <summary>
        /// GetMetaLogoImage reads the length first and copies that many bytes from GetLogoPtr.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetLogoLength();

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetLogoPtr();

        /// <summary>
        /// Default asset types are read by count and index. GetMetaDefaultAssetTypes returns an
        /// empty array for a negative count.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetCountOfDefaultAssetTypes();

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetDefaultAssetType(int index);

        /// <summary>
        /// The XML text, when present, builds MetaConfiguration and takes precedence over the
        /// /metafile= argument.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "GetMetaXML", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMetaXMLInternal();

        /// <summary>
        /// Forwarded unchanged by ResumeTargetLoop. The retry variant below is forwarded the same
        /// way.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "ResumeTargetLoop", CallingConvention = CallingConvention.Cdecl)]
        static extern private void ResumeTargetLoopInternal();

        [DllImport("PLogDll.dll", EntryPoint = "RetryTargetLoop", CallingConvention = CallingConvention.Cdecl)]
        static extern private void RetryTargetLoopInternal();

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetMachineName(IntPtr machinePtr);

        /// <summary>
        /// password is a pointer to an unmanaged UTF-16 copy that the managed side zeroes and frees
        /// once the call returns, or IntPtr.Zero.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetCredentials([MarshalAs(UnmanagedType.LPWStr)] string username, IntPtr password);

        /// <summary>
        /// Every secret parameter is an IntPtr that may be zero. suUsername is a plain UTF-16
        /// string that may be null.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "SetCredentialsLinux", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetCredentialsLinuxInternal([MarshalAs(UnmanagedType.LPWStr)] string username, IntPtr password,
            IntPtr sudo, [MarshalAs(UnmanagedType.LPWStr)] string suUsername, IntPtr suPassword);

        /// <summary>
        /// useCached is forwarded even when the password pointer is zero.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetSudoPassword(IntPtr password, bool useCached);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void EvtetoDoNotUseClientSslCert(IntPtr targetPtr);

        /// <summary>
        /// filenames is marshalled as an array of UTF-16 pointers. SizeParamIndex = 2 makes the
        /// third parameter, len, give its length.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private int EvtetoLoadCertsFromFilenames(IntPtr targetPtr, [MarshalAs(UnmanagedType.LPArray,
            ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] filenames, int len);

        /// <summary>
        /// SetEvtetoTargetDoNotUseClientSslCert and
        /// EvtetoShowWindowsCredentialStoreAndLetUserPickSslClientCert both skip this when the
        /// handle is zero.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void ShowWindowsCredentialStoreAndLetUserPickSslClientCert(IntPtr targetPtr);

        /// <summary>
        /// EvtetoRetryConnectionAfterSettingCerts throws for a zero handle before reaching this.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void EvtetoRetryConnection(IntPtr targetPtr);

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetDllVersion();

        /// <summary>
        /// enabled is 1 or 0.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "SetAutoConnectWindowsClusterNodes", CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetAutoConnectWindowsClusterNodesInternal(int enabled);

        /// <summary>
        /// Starts saving the inventory. The saved file names arrive through the inventory-saved
        /// delegate registered at initialization.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "SaveInventory", CallingConvention = CallingConvention.Cdecl)]
        static extern private void SaveInventoryInternal();

        /// <summary>
        /// Takes the server before the domain, which is the reverse of ScanActiveDirectory's
        /// parameters. The two flags are 1 or 0.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private void PerformActiveDirectorySearch(string adServer, string adDomain, int promptUserForCreds, int serversOnly);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void AutoConnectToActiveDirectorySystems(IntPtr listActiveDirectorySystemPtr);

        /// <summary>
        /// A negative count makes both AD list callbacks return without calling their handlers.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetActiveDirectorySystemListCount(IntPtr listActiveDirectorySystemPtr);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetActiveDirectorySystem(IntPtr listActiveDirectorySystemPtr, int index, ref ActiveDirectorySystemStruct adSystemStruct);

        /// <summary>
        /// Writes a whole struct back at index. StartAutoConnectToActiveDirectorySystems sends a
        /// fresh struct with only TryToAutoConnect set.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetActiveDirectorySystem(IntPtr listActiveDirectorySystemPtr, int index, ref ActiveDirectorySystemStruct adSystemStruct);

        /// <summary>
        /// Returns 0 when there is no usable config. configFileStruct is filled in place otherwise.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int ReadConfigFile(ref ConfigFileStruct configFileStruct, int readFromStdin);

        /// <summary>
        /// Read after ReadConfigFile succeeds, to size the Targets array.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetNumberOfTargetsFromConfig();

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetConfigFileTarget(int index, ref ConfigFileTargetStruct configFileTargetStruct);

        /// <summary>
        /// A negative count makes OnEvtetoClusterSelectionCallback throw.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetEvtetoClusterCount(IntPtr evtetoClustersPtr);

        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void GetEvteToClusterDescriptor(IntPtr evtetoClustersPtr, int index, ref EvteToClusterDescriptorStruct
            evtetoClusterDescriptorStruct);

        /// <summary>
        /// selected is 1 or 0, taken from each descriptor after the handler returns.
        /// </summary>
        [DllImport("PLogDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private void SetEvteToClusterDescriptorSelection(IntPtr evtetoClustersPtr, int index, int selected);

        /// <summary>
        /// The file validators return ints, and their wrappers count only 1 as success.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "IsSymapiDbSupported", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsSymapiDbSupportedInternal(string filename);

        [DllImport("PLogDll.dll", EntryPoint = "IsSymIdInDb", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsSymIdInDbInternal(string symId, string filename);

        /// <summary>
        /// Each validator is allocated, queried and then freed. The public wrappers free it in
        /// finally, so a failing query still releases it.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "AllocVmaxTelemFileValidator", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr AllocVmaxTelemFileValidatorInternal(string filename);

        [DllImport("PLogDll.dll", EntryPoint = "FreeVmaxTelemFileValidator", CallingConvention = CallingConvention.Cdecl)]
        static extern private void FreeVmaxTelemFileValidatorInternal(IntPtr ptr);

        [DllImport("PLogDll.dll", EntryPoint = "IsVmaxTelemFileValid", CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsVmaxTelemFileValidInternal(IntPtr ptr);

        [DllImport("PLogDll.dll", EntryPoint = "GetSymIdFromVmaxTelemValidator", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetSymIdFromVmaxTelemValidatorInternal(IntPtr ptr);
        
        [DllImport("PLogDll.dll", EntryPoint = "IsNarFileValid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private int IsNarFileValidInternal(string filename);

        /// <summary>
        /// Same allocate, query and free cycle as the telemetry validator, but a zero pointer here
        /// makes the public wrapper throw.
        /// </summary>
        [DllImport("PLogDll.dll", EntryPoint = "InitializeAvamarValidation", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr InitializeAvamarValidationInternal(string filename);

        [DllImport("PLogDll.dll", EntryPoint = "GetAvamarValidation", CallingConvention = CallingConvention.Cdecl)]
        static extern private int GetAvamarValidationInternal(IntPtr ptr);

        [DllImport("PLogDll.dll", EntryPoint = "GetAvamarErrorMsg", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GetAvamarErrorMsgInternal(IntPtr ptr);

        [DllImport("PLogDll.dll", EntryPoint = "FreeAvamarValidation", CallingConvention = CallingConvention.Cdecl)]
        static extern private void FreeAvamarValidationInternal(IntPtr ptr);
        #endregion
#pragma warning restore S1192 // String literals should not be duplicated

        #region Delegates

        /// <summary>
        /// Each delegate type fixes a native function-pointer signature. Ints stand in for bools
        /// and enums, and LPWStr strings arrive already converted to managed strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnTaskComplete(IntPtr result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void UnhandledExceptionHandler();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnTargetManagerShutdownHandler();

        /// <summary>
        /// status and filename go unchanged to the virtual OnCollectorRunCompleted.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnTargetManagerCollectorRunCompletedHandler(int status, [MarshalAs(UnmanagedType.LPWStr)] string filename);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnTargetManagerFatalErrorHandler(int errorCode,
            [MarshalAs(UnmanagedType.LPWStr)] string errorTitle, [MarshalAs(UnmanagedType.LPWStr)] string errorBody, IntPtr errorHandle);

        /// <summary>
        /// Carries the owning target and a list handle that OnNewDeviceCallback walks by count and
        /// index.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnNewDeviceHandler(IntPtr targetPtr, IntPtr listOfNewDevices);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnNewPollResultsHandler(IntPtr pollResultsPtr);

        /// <summary>
        /// The int return values of the prompt delegates are the enum results cast by the private
        /// wrappers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int OnRunFromPreviouslySavedConfigHandler();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListHandler();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int OnPromptToReallyQuitWhenCancelledErrantTargetHandler();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnConnectingToTargetHandler([MarshalAs(UnmanagedType.LPWStr)] string targetDisplayName, IntPtr targetPtr);

        /// <summary>
        /// Used when native replaces a target's handle. The managed Target object is kept and
        /// re-keyed.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnConnectingToTargetChangedHandler(IntPtr oldPtr, IntPtr targetPtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnConnectingToTargetCompleteHandler(IntPtr targetPtr, int isError);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnConnectingToTargetCancelledHandler(IntPtr targetPtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnConnectingToTargetProgressUpdateHandler(IntPtr targetPtr,
            [MarshalAs(UnmanagedType.LPWStr)] string display, int stage, int total);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate int OnPromptUserForCredentialsHandler([MarshalAs(UnmanagedType.LPWStr)] string targetDisplayName, int protocol,
            [MarshalAs(UnmanagedType.LPWStr)] string cachedUsername, int cachedPassword);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate int OnPromptUserForSudoPasswordHandler(
            [MarshalAs(UnmanagedType.LPWStr)] string targetDisplayName, int cachedPassword);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnCommunicationErrorDuringCollectorRunHandler(IntPtr targetPtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int OnEvtetoTargetRequiresClientSslCertificateHandler(IntPtr targetPtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnCommunicationErrorDuringDiscoveryHandler(
            IntPtr targetPtr, string title, string body, int code);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnDuplicateTargetDuringDiscovery(
            IntPtr targetPtr, string title, string body);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int OnEvtetoClusterSelectionHandler(IntPtr targetPtr, IntPtr evtetoClustersPtr);

        /// <summary>
        /// The only delegate with a string return. The managed result is marshalled back to native
        /// as the chosen folder.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate string OnOnNeedNewTempFolder(int reason, string title, string body);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnWebServiceFailed(string title, string body);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate int OnPromptUserForADCredentials(string username, int isPasswordCached);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnDisplayADErrorMessage(string title, string body);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnADScanComplete(IntPtr listActiveDirectorySystemPtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate void OnAdAutoAddTargetsComplete(IntPtr listServerStatusPtr);

        /// <summary>
        /// durationTicks becomes a TimeSpan in OnCollectorRunStartedInternal.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void OnStartingCollectorRun(int willConnectToWebService, long durationTicks);

        /// <summary>
        /// bytes and total are passed straight to OnSiokitPackageFileProgress.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnSiokitPackageFileProgressType(long bytes, long total);

        /// <summary>
        /// A zero filenamePtr signals cancellation to OnSiokitPackageFileCompleteInternal.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnSiokitPackageFileCompleteType(IntPtr filenamePtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnSiokitPackageFileErrorType();

        /// <summary>
        /// estimatedTimeRemaining is a tick count, and haveEstimatedTime is a 0 or nonzero flag.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnUploaderWebApiProgressType(double percentComplete, long estimatedTimeRemaining, int haveEstimatedTime);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnUploaderWebApiCompleteType(int status);

        /// <summary>
        /// reason is compared with 1 in OnUploaderWebApiErrorInternal.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnUploaderWebApiErrorType(IntPtr errorMsg, int reconnecting, int reason);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OnPromptUserForUnityServicePasswordType(IntPtr targetName);

        /// <summary>
        /// begin is DateTime ticks and duration is TimeSpan ticks. Both are converted in
        /// OnPromptForUnityArchiveRangeInternal.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OnPromptForUnityArchiveRangeType(IntPtr targetName, long begin, long duration);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnGetCollectorInfoResponseType(int status);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OnInventorySavedType(IntPtr listOfFilenames);

        /// <summary>
        /// topic and optionalJson are UTF-16 strings passed on unchanged after the target checks.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate void OnTarget2GenericCallbackInternal(IntPtr targetPtr, string topic, string optionalJson);

        #endregion

        #region structs
        /// <summary>
        /// The field order and types must match the native struct exactly. LayoutKind.Sequential
        /// copies by position, so any reordering misreads every field after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct DeviceStruct //copied from pLogData.h
        {
            public IntPtr NamePtr; //this can be a user defined label for the device, NOT actual volume name
            public UInt32 Id;
            public IntPtr MachinePtr;
            public IntPtr TargetPtr;
            /// <summary>
            /// Sizes are counted in blocks. Byte sizes are blocks multiplied by BlockSize, which
            /// OnNewDeviceCallback computes.
            /// </summary>
            public UInt64 BlockSize;
            public UInt64 Blocks;
            public UInt64 BlocksFree;
            public UInt64 BlocksUsed;
            public int ClusterStatus;
            /// <summary>
            /// Copied into Disk.ClusterId unchanged.
            /// </summary>
            public UInt32 ClusterId; //if block based, its the LUN number
            /// <summary>
            /// Converted with MarshalString, so a zero pointer gives a null SerialNumber.
            /// </summary>
            public IntPtr SerialNumberPtr;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct DiskPollResultStruct
        {
            UInt32 DeviceID;
            double ReadIOPS;
            double WriteIOPS;
            double ReadBlocksPS;
            double WriteBlocksPS;
            double ReadLatency;
            double WriteLatency;
            double AvgReadSizeBlocks;
            double AvgWriteSizeBlocks;
            double AvgQueueDepth;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct MachinePollResultStruct
        {
            public UInt32 MachineId;
            public double Cpu;
            public double MaxCpu;
            public double FreePhysicalMemoryKB;
            public UInt32 PageFaultsPerSec;
            public UInt32 SaturatedCores;
        }

        /// <summary>
        /// OnNewDeviceCallback reads it once per new machine pointer. Its int flags become bools by
        /// testing for nonzero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct MachineStruct
        {
            public IntPtr Name;
            public IntPtr OperatingSystem;
            public IntPtr Protocol;
            public IntPtr Manufacturer;
            public IntPtr Model;
            public IntPtr ServiceTag;
            public IntPtr Domain;
            public IntPtr ClusterName;
            public IntPtr CpuDescription;
            /// <summary>
            /// Cpus and TotalCores are copied to Server.CpuCount and Server.CpuTotalCores
            /// unchanged.
            /// </summary>
            public int Cpus;
            public int TotalCores;
            public UInt32 Id;
            /// <summary>
            /// Summed per server by GetTotalVMCount and, for servers with capture enabled, by
            /// GetCountVMsUnderPerformanceCollection.
            /// </summary>
            public UInt32 GuestVMCount;
            public int NoSupportSplitLatency;
            public int NoSupportQueueDepth;
            public int NoSupportSaturatedCores;
            public int Interfaces1Gb;
            public int Interfaces10Gb;
            public int Interfaces100Mb;
            public int HostsVMs;
            public int IsVirtual;
            /// <summary>
            /// Copied unchanged into Server.PhysicalMemoryMBs.
            /// </summary>
            public double PhysicalMemoryMBs;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct NetworkInterfaceStruct
        {
            public UInt32 Id;
            public IntPtr Name;
            /// <summary>
            /// Stored as NetworkInterface.Speed without conversion.
            /// </summary>
            public UInt64 SpeedBitsPerSecond;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct NetworkPollResultStruct
        {
            public UInt32 NetworkId;
            public double ReceivedKBsec;
            public double SentKBsec;
        }

        /// <summary>
        /// Read with GetActiveDirectorySystem and written with SetActiveDirectorySystem. The int
        /// fields are flags where nonzero means true.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct ActiveDirectorySystemStruct
        {
            public IntPtr Name;
            public IntPtr OperatingSystem;
            public IntPtr Hostname;
            public int TryToAutoConnect;
            public int WasConnectionAttempted;
            public int DidConnectionFail;
            public IntPtr Status;
            /// <summary>
            /// Must be non-zero for an entry whose connection was attempted and did not fail, or
            /// OnAdAutoAddTargetsCompleteCallback throws.
            /// </summary>
            public IntPtr ConnectedTargetPtr;
        }

        /// <summary>
        /// The int fields are flags where nonzero means true. DurationDays and DurationHours
        /// combine into the run duration in ReadPreviousConfigFile.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct ConfigFileStruct
        {
            public int DurationDays;
            public int DurationHours;
            public int IncludeInstalledApps;
            public int UseWebService;
            public int Anonymize;
            /// <summary>
            /// Becomes ConfigFile.IsInventoryScan, which forces a 10-minute duration.
            /// </summary>
            public int SmokeTest;
            public int InventoryOnly;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct ConfigFileTargetStruct
        {
            /// <summary>
            /// Type and Address are UTF-16 pointers. A zero Type leaves the target's Protocol at
            /// its default.
            /// </summary>
            public IntPtr Type;
            public IntPtr Address;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct EvteToClusterDescriptorStruct
        {
            public IntPtr DatacenterName;
            public IntPtr ClusterName;
            public IntPtr MorValue;
            public IntPtr MorType;
            /// <summary>
            /// Nonzero means selected. It seeds the descriptor's Selected value before the handler
            /// runs.
            /// </summary>
            public int Selected;
        }

        /// <summary>
        /// The numeric order must match the codes returned by the avamar validation call, with 0
        /// meaning valid.
        /// </summary>
        public enum AvamarValidationStatus
        {
            /// <summary>
            /// Values count from 0 in declaration order, so the fifth member is 4. The last member
            /// is an alias of the first, not a new code.
            /// </summary>
            PLOG_AVAMAR_FILE_VALID,
            PLOG_AVAMAR_FILE_NOT_GZ,
            PLOG_AVAMAR_FILE_NOT_SQL,
            PLOG_AVAMAR_FILE_MISSING_ACTIVITIES,
            PLOG_AVAMAR_FILE_MISSING,
            FileOpen = PLOG_AVAMAR_FILE_VALID
        };

        public class GetCollectorInfoResponse
        {
            /// <summary>
            /// Three codes, each with an alias sharing its value. ERROR equals
            /// FAILED_TO_GET_COLLECTOR_INFO (0), NEW_VERSION_AVAILABLE equals 1 and LATEST_VERSION
            /// equals 2.
            /// </summary>
            public enum STATUS { FAILED_TO_GET_COLLECTOR_INFO, NEW_COLLECTOR_AVAILABLE, THIS_IS_LATEST_COLLECTOR,
                ERROR = FAILED_TO_GET_COLLECTOR_INFO, NEW_VERSION_AVAILABLE = NEW_COLLECTOR_AVAILABLE, LATEST_VERSION = THIS_IS_LATEST_COLLECTOR };
            public readonly STATUS Status;
            public readonly string DownloadUrl;

            /// <summary>
            /// OnGetCollectorInfoResponseInternal passes a null url for the failure and latest
            /// statuses. Only the new-version case reads a URL.
            /// </summary>
            public GetCollectorInfoResponse(STATUS status, string url)
            {
                Status = status;
                DownloadUrl = url;
            }
        }
        #endregion

        /// <summary>
        /// Shared by every instance because it is static, so a shutdown signalled by one instance
        /// also releases a waiter on another. It is auto-reset, so each Set releases only one
        /// WaitOne.
        /// </summary>
        private static System.Threading.AutoResetEvent _waitUntilShutdown = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Backing cache for MetaConfiguration. It stays null until a configuration has been found.
        /// </summary>
        private GartaTro.Collector.Next.Interfaces.IMetaConfiguration _metaConfiguration;
        /// <summary>
        /// Each delegate handed to the native library is also kept in a field of this object.
        /// Marshalled callbacks stay valid only while the delegate is reachable, and the native
        /// side calls them long after InitializeTargetManager returns. Keep these fields alive for
        /// the life of the target manager and never replace them with locals.
        /// </summary>
        private OnTargetManagerShutdownHandler _OnTargetManagerShutdownHandler;
        private OnTargetManagerCollectorRunCompletedHandler _OnTargetManagerCollectorRunCompletedHandler;
        private UnhandledExceptionHandler _UnhandledExceptionHandler;
        private PLogTrace _PLogTrace; // holds the log delegates of a converted trace
        private OnNewDeviceHandler _OnNewDeviceHandler;
        private OnNewPollResultsHandler _OnNewPollResultsHandler;
        private OnTargetManagerFatalErrorHandler _OnTargetManagerFatalErrorHandler;
        private OnRunFromPreviouslySavedConfigHandler _OnRunFromPreviouslySavedConfigHandler;
        private OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListHandler _OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListHandler;
        private OnPromptToReallyQuitWhenCancelledErrantTargetHandler _OnPromptToReallyQuitWhenCancelledErrantTargetHandler;
        private OnConnectingToTargetHandler _OnConnectingToTargetHandler;
        private OnConnectingToTargetChangedHandler _OnConnectingToTargetChangedHandler;
        private OnConnectingToTargetCompleteHandler _OnConnectingToTargetCompleteHandler;
        private OnConnectingToTargetCancelledHandler _OnConnectingToTargetCancelledHandler;
        private OnConnectingToTargetProgressUpdateHandler _OnConnectingToTargetProgressUpdateHandler;
        private OnPromptUserForCredentialsHandler _OnPromptUserForCredentialsHandler;
        private OnPromptUserForSudoPasswordHandler _OnPromptUserForSudoPasswordHandler;
        private OnCommunicationErrorDuringCollectorRunHandler _OnCommunicationErrorDuringCollectorRunHandler;
        private OnEvtetoTargetRequiresClientSslCertificateHandler _OnEvtetoTargetRequiresClientSslCertificateHandler;
        private OnCommunicationErrorDuringDiscoveryHandler _OnCommunicationErrorDuringDiscoveryHandler;
        private OnDuplicateTargetDuringDiscovery _OnDuplicateTargetDuringDiscovery;
        private OnEvtetoClusterSelectionHandler _OnEvtetoClusterSelectionHandler;

        private OnOnNeedNewTempFolder _OnOnNeedNewTempFolder;
        private OnWebServiceFailed _OnWebServiceFailed;
        private OnPromptUserForADCredentials _OnPromptUserForADCredentials;
        private OnDisplayADErrorMessage _OnDisplayADErrorMessage;
        private OnADScanComplete _OnADScanComplete;
        private OnAdAutoAddTargetsComplete _OnAdAutoAddTargetsComplete;
        private OnStartingCollectorRun _OnStartingCollectorRun;
        private OnSiokitPackageFileProgressType _onSiokitPackageFileProgress;
        private OnSiokitPackageFileCompleteType _onSiokitPackageFileComplete;
        private OnSiokitPackageFileErrorType _onSiokitPackageFileError;
        private OnUploaderWebApiProgressType _onUploaderWebApiProgress;
        private OnUploaderWebApiCompleteType _onUploaderWebApiComplete;
        private OnUploaderWebApiErrorType _onUploaderWebApiError;

        private OnPromptUserForUnityServicePasswordType _onPromptUserForUnityServicePassword;
        private OnPromptForUnityArchiveRangeType _onPromptForUnityArchiveRangeType;
        private OnGetCollectorInfoResponseType _onGetCollectorInfoResponse;
        private OnInventorySavedType _onInventorySavedType;
        private OnTarget2GenericCallbackInternal _onTarget2GenericCallbackInternal;

        #region private members
        /// <summary>
        /// Set once by InitializeTargetManager and never cleared. A second call therefore does
        /// nothing, and WaitUntilTargetManagerIsShutdown waits only after the first call.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// One Server per native machine pointer, added on first sight in OnNewDeviceCallback. Both
        /// VM count methods sum over its values.
        /// </summary>
        private Dictionary<IntPtr, Server> _servers = new Dictionary<IntPtr, Server>();
        /// <summary>
        /// The same Server objects keyed by native machine id. It is written together with _servers
        /// and cleared together with it.
        /// </summary>
        private Dictionary<UInt32, Server> _serversById = new Dictionary<UInt32, Server>();
        /// <summary>
        /// Disks keyed by native device id. A later disk with the same id replaces the earlier
        /// entry.
        /// </summary>
        private Dictionary<UInt32, Disk> _disks = new Dictionary<UInt32, Disk>();
        /// <summary>
        /// Network interfaces keyed by native id, filled only when a new Server is built.
        /// </summary>
        private Dictionary<UInt32, NetworkInterface> _networkInterfaces = new Dictionary<UInt32, NetworkInterface>();
        /// <summary>
        /// Target cache keyed by native handle. FetchTarget fills it, and
        /// OnConnectingToTargetChangedCallback moves an entry to a new key.
        /// </summary>
        private Dictionary<IntPtr, Target> _targets = new Dictionary<IntPtr, Target>();
        /// <summary>
        /// Every AD scan result that received a live handle. ScanActiveDirectory zeroes their
        /// handles, and entries are never removed.
        /// </summary>
        private List<ActiveDirectoryScanResults> _scanResults = new List<ActiveDirectoryScanResults>();
#pragma warning restore IDE0044 // Add readonly modifier
        #endregion

        /// <summary>
        /// Sets up the native library before anything else. The unhandled-exception delegate is
        /// stored in a field first, because the native side keeps the pointer after this call. When
        /// a trace is supplied it is converted, and its native logger pointer is passed in. Without
        /// a trace, IntPtr.Zero is passed.
        /// </summary>
        protected DotNetPLog(string applicationName, string applicationVersion, GartaTro.Collector.Common.Interfaces.ITrace trace=null)
        {
            _UnhandledExceptionHandler = new UnhandledExceptionHandler(this.OnUnhandledException);
            PLogTrace dotnetTrace = null;
            System.IntPtr ptrTrace = System.IntPtr.Zero;
            if(null!=trace)
            {
                // ToPLogTrace turns the caller's trace into a PLogTrace that exposes a native
                // logger pointer. That pointer replaces IntPtr.Zero for the native call.
                dotnetTrace = PLogLogging.ToPLogTrace(trace);
                trace = dotnetTrace;
                ptrTrace = dotnetTrace.LoggerPtr;
                // Storing the converted trace in a field ties its lifetime to this object, because
                // native code keeps LoggerPtr after the constructor returns.
                _PLogTrace = dotnetTrace;
            }
            InitializePLogLibrary(_UnhandledExceptionHandler, applicationName, applicationVersion, ptrTrace);
            // TraceInfo is only valid after InitializePLogLibrary, so this log line has to stay
            // after that call.
            TraceInfo("PLOG Library initialized.");
            // The managed string table is set up last. SetLanguageCode later overrides it for a
            // chosen language.
            Strings.Initialize();
        }

        /// <summary>
        /// Platform invoke calls into our native library and does an async call to it to test threading out
        /// </summary>
        /// <returns>Task - so you can await this method or continue - whatever</returns>
        static public System.Threading.Tasks.Task AsyncCallTest()
        {
            // The task completes only when native calls the callback. If it never does, the task
            // stays pending forever.
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            GCHandle handle = default(GCHandle);
            // The lambda captures the local handle variable, so it sees the value assigned by
            // GCHandle.Alloc on the next line. It frees that handle before completing the task.
            OnTaskComplete callback = (IntPtr ptr) => { handle.Free(); tcs.SetResult(true); };
            // The GCHandle keeps the delegate reachable while native holds its function pointer,
            // because nothing else in managed code refers to it after this method returns.
            handle = GCHandle.Alloc(callback);
            async_call(callback);
            return tcs.Task;
        }

        /// <summary>
        /// Blocks the caller until the native side reports shutdown through
        /// OnTargetManagerShutdown. Before InitializeTargetManager, no shutdown callback is
        /// registered, so the method returns at once instead of waiting forever.
        /// </summary>
        public void WaitUntilTargetManagerIsShutdown()
        {
            if (!_isInitialized)
            {
                return;
            }
            // No timeout is given, so this blocks until OnTargetManagerShutdown calls Set. A Set
            // that happened before this call leaves the event signalled and releases the wait at
            // once.
            LogInfo("Waiting for shutdown...");
            _waitUntilShutdown.WaitOne();
            LogInfo("Done.");
        }

        public void InitializeTargetManager(CommandLineOptions runFlags, string wmiTargetListFilename, string sshTargetListFilename)
        {
            // A second call returns before any delegate is rebuilt, so the fields already handed
            // to native stay the same objects.
            if (_isInitialized)
            {
                return;
            }
            // The flag is set before the native call, so if that call throws, later calls still
            // return at once.
            _isInitialized = true;
            // Each callback is wrapped in a delegate kept in a field. Some wrapped methods have
            // names that differ from their delegate types; for example, the credentials delegate
            // wraps OnPromptUserForPasswordCallback.
            _OnTargetManagerShutdownHandler = new OnTargetManagerShutdownHandler(OnTargetManagerShutdown);
            _OnTargetManagerCollectorRunCompletedHandler = new OnTargetManagerCollectorRunCompletedHandler(OnCollectorRunCompleted);
            _OnNewDeviceHandler = new OnNewDeviceHandler(OnNewDeviceCallback);
            _OnNewPollResultsHandler = new OnNewPollResultsHandler(OnNewPollResultsCallback);
            _OnTargetManagerFatalErrorHandler = new OnTargetManagerFatalErrorHandler(OnTargetManagerFatalErrorCallback);
            _OnRunFromPreviouslySavedConfigHandler = new OnRunFromPreviouslySavedConfigHandler(OnRunFromPreviouslyInstalledConfigCallback);
            _OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListHandler = new OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListHandler(
                OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListCallback);
            _OnPromptToReallyQuitWhenCancelledErrantTargetHandler = new OnPromptToReallyQuitWhenCancelledErrantTargetHandler(
                OnPromptToReallyQuitWhenCancelledErrantTargetCallback);
            _OnConnectingToTargetHandler = new OnConnectingToTargetHandler(OnConnectingToTargetCallback);
            _OnConnectingToTargetChangedHandler = new OnConnectingToTargetChangedHandler(OnConnectingToTargetChangedCallback);
            _OnConnectingToTargetCompleteHandler = new OnConnectingToTargetCompleteHandler(OnConnectingToTargetCompleteCallback);
            _OnConnectingToTargetCancelledHandler = new OnConnectingToTargetCancelledHandler(OnConnectingToTargetCancelledCallback);
            _OnConnectingToTargetProgressUpdateHandler = new OnConnectingToTargetProgressUpdateHandler(OnConnectingToTargetProgressUpdateCallback);
            _OnPromptUserForCredentialsHandler = new OnPromptUserForCredentialsHandler(OnPromptUserForPasswordCallback);
            _OnPromptUserForSudoPasswordHandler = new OnPromptUserForSudoPasswordHandler(OnPromptUserForSudoPasswordCallback);
            _OnCommunicationErrorDuringCollectorRunHandler = new OnCommunicationErrorDuringCollectorRunHandler(OnCommunicationErrorDuringCollectorRunCallback);
            _OnEvtetoTargetRequiresClientSslCertificateHandler = new OnEvtetoTargetRequiresClientSslCertificateHandler(OnEvtetoTargetRequiresClientSslCertificateCallback);
            _OnCommunicationErrorDuringDiscoveryHandler = new OnCommunicationErrorDuringDiscoveryHandler(OnCommunicationErrorDuringDiscoveryCallback);
            _OnDuplicateTargetDuringDiscovery = new OnDuplicateTargetDuringDiscovery(OnDuplicateTargetDuringDiscoveryCallback);
            _OnEvtetoClusterSelectionHandler = new OnEvtetoClusterSelectionHandler(OnEvtetoClusterSelectionCallback);
            _OnOnNeedNewTempFolder = new OnOnNeedNewTempFolder(OnNeedToPickNewTempFolderCallback);
            // A few abstract handlers, this one and OnDisplayActiveDirectorySearchFatalError, are
            // bound directly with no private wrapper, so no argument conversion happens for them.
            _OnWebServiceFailed = new OnWebServiceFailed(OnIokitFileCreatedButWebServiceFailed);
            _OnPromptUserForADCredentials = new OnPromptUserForADCredentials(OnPromptUserForADPasswordCallback);
            _OnDisplayADErrorMessage = new OnDisplayADErrorMessage(OnDisplayActiveDirectorySearchFatalError);
            _OnADScanComplete = new OnADScanComplete(OnADScanCompleteCallback);
            _OnAdAutoAddTargetsComplete = new OnAdAutoAddTargetsComplete(OnAdAutoAddTargetsCompleteCallback);
            // OnCollectorRunStartedInternal converts the native int flag and tick count before
            // OnCollectorRunStarted sees them.
            _OnStartingCollectorRun = new OnStartingCollectorRun(OnCollectorRunStartedInternal);
            _onSiokitPackageFileProgress = new OnSiokitPackageFileProgressType(OnSiokitPackageFileProgress);
            _onSiokitPackageFileComplete = new OnSiokitPackageFileCompleteType(OnSiokitPackageFileCompleteInternal);
            _onSiokitPackageFileError = new OnSiokitPackageFileErrorType(OnSiokitPackageFileError);
            _onUploaderWebApiProgress = new OnUploaderWebApiProgressType(OnUploaderWebApiProgressInternal);
            _onUploaderWebApiComplete = new OnUploaderWebApiCompleteType(OnUploaderWebApiCompleteInternal);
            _onUploaderWebApiError = new OnUploaderWebApiErrorType(OnUploaderWebApiErrorInternal);
            _onPromptUserForUnityServicePassword = new OnPromptUserForUnityServicePasswordType(OnPromptUserForUnityServicePasswordInternal);
            _onPromptForUnityArchiveRangeType = new OnPromptForUnityArchiveRangeType(OnPromptForUnityArchiveRangeInternal);
            _onGetCollectorInfoResponse = new OnGetCollectorInfoResponseType(OnGetCollectorInfoResponseInternal);
            _onInventorySavedType = new OnInventorySavedType(OnInventorySavedInternal);
            _onTarget2GenericCallbackInternal = new OnTarget2GenericCallbackInternal(OnTarget2GenericCallbackPrivate);
            // The argument order must match the native InitializeTargetManager signature exactly.
            // The marshaller matches parameters by position, not by name, so a swapped pair would
            // route events to the wrong handler with no error.
            InitializeTargetManager((int)runFlags, wmiTargetListFilename, sshTargetListFilename,
                _OnTargetManagerFatalErrorHandler,
                _OnTargetManagerShutdownHandler,
                _OnTargetManagerCollectorRunCompletedHandler,
                _OnNewDeviceHandler,
                _OnNewPollResultsHandler,
                _OnRunFromPreviouslySavedConfigHandler,
                _OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListHandler,
                _OnPromptToReallyQuitWhenCancelledErrantTargetHandler,
                _OnConnectingToTargetHandler,
                _OnConnectingToTargetChangedHandler,
                _OnConnectingToTargetCompleteHandler,
                _OnConnectingToTargetCancelledHandler,
                _OnConnectingToTargetProgressUpdateHandler,
                _OnPromptUserForCredentialsHandler,
                _OnPromptUserForSudoPasswordHandler,
                _OnCommunicationErrorDuringCollectorRunHandler,
                _OnEvtetoTargetRequiresClientSslCertificateHandler,
                _OnCommunicationErrorDuringDiscoveryHandler,
                _OnDuplicateTargetDuringDiscovery,
                _OnEvtetoClusterSelectionHandler,
                _OnOnNeedNewTempFolder,
                _OnWebServiceFailed,
                _OnPromptUserForADCredentials,
                _OnDisplayADErrorMessage,
                _OnADScanComplete,
                _OnAdAutoAddTargetsComplete,
                _OnStartingCollectorRun,
                _onSiokitPackageFileProgress,
                _onSiokitPackageFileComplete,
                _onSiokitPackageFileError,
                _onUploaderWebApiProgress,
                _onUploaderWebApiComplete,
                _onUploaderWebApiError,
                _onPromptUserForUnityServicePassword,
                _onPromptForUnityArchiveRangeType,
                _onGetCollectorInfoResponse,
                _onInventorySavedType,
                _onTarget2GenericCallbackInternal
                );
        }

        /// <summary>
        /// Static, so it can be called without an instance. It only forwards to native.
        /// </summary>
        public static void DumpCppStack()
        {
            DumpCppStackInternal();
        }

        /// <summary>
        /// Only forwards. This class tracks no per-thread state, so pairing InitializeThread with
        /// ShutdownThread is up to the caller.
        /// </summary>
        public void InitializeThread()
        {
            InitializePLogThread();
        }

        public void ShutdownThread()
        {
            ShutdownPLogThread();
        }

        /// <summary>
        /// Forwards the close with no check of _isInitialized and no change to the managed caches.
        /// </summary>
        public void ShutdownTargetManager()
        {
            CloseTargetManager();
        }

        /// <summary>
        /// The native language is set first, then the managed string table is overridden with the
        /// same code.
        /// </summary>
        public void SetLanguageCode(string langCode)
        {
            // The null check runs before either side changes, so a null code leaves both the
            // native and the managed language as they were.
            if (null == langCode)
            {
                throw new System.ArgumentNullException("langCode");
            }
            SetLanguage(langCode);
            Strings.Override(langCode);
        }

        public void SetAnonymize(bool anonymize)
        {
            SetAnoymizeInternal(anonymize);
        }

        /// <summary>
        /// Only a native value of exactly 1 counts as true.
        /// </summary>
        public bool GetAnonymize()
        {
            return GetAnonymizeInternal() == 1;
        }

        public void SetTestFlag(string testFlag)
        {
            if (null == testFlag)
            {
                throw new System.ArgumentNullException("testFlag");
            }
            SetTestFlagInternal(testFlag);
        }

        /// <summary>
        /// Uses the same rule as GetAnonymize: only a native result of exactly 1 counts as true.
        /// </summary>
        public bool IsTestFlagSet(string testFlag)
        {
            if (null == testFlag)
            {
                throw new System.ArgumentNullException("testFlag");
            }
            return IsTestFlagSetInternal(testFlag) == 1;
        }

        /// <summary>
        /// saveConfig goes to native as 1 or 0.
        /// </summary>
        public void ToggleConfigFile(bool saveConfig)
        {
            ToggleConfigFileInternal(saveConfig ? 1 : 0);
        }

        /// <summary>
        /// Null is rejected before the native change, so the native working directory is untouched
        /// on that error.
        /// </summary>
        public void SetTheWorkingDirectory(string path)
        {
            if (null == path)
            {
                throw new System.ArgumentNullException("path");
            }
            ChangeWorkingDirectoryInternal(path);
        }

        /// <summary>
        /// Both loop controls forward with no state checks on the managed side.
        /// </summary>
        public void ResumeTargetLoop()
        {
            ResumeTargetLoopInternal();
        }

        public void RetryTargetLoop()
        {
            RetryTargetLoopInternal();
        }

        /// <summary>
        /// Reads the saved run configuration into a managed ConfigFile. A native result of 0 means
        /// no usable config, and null is returned.
        /// </summary>
        public ConfigFile ReadPreviousConfigFile(bool readFromStdin)
        {
            ConfigFileStruct configFileStruct = new ConfigFileStruct();
            // readFromStdin goes as 1 or 0. On a 0 result nothing else is read from native.
            if (0 == ReadConfigFile(ref configFileStruct, readFromStdin ? 1 : 0))
            {
                return null;
            }
            var retval = new ConfigFile();
            retval.Anonymize = configFileStruct.Anonymize != 0;
            retval.IncludeInstalledApps = configFileStruct.IncludeInstalledApps != 0;
            retval.UseWebService = configFileStruct.UseWebService != 0;
            // The array length comes from a separate native count, not from the struct. Example: a
            // count of 3 gives three entries read at indexes 0, 1 and 2.
            retval.Targets = new ConfigFile.TargetConfiguration[GetNumberOfTargetsFromConfig()];
            // IsInventoryScan comes from the native SmokeTest field. That is why the duration
            // below is fixed at 10 minutes when it is set.
            retval.IsInventoryScan = configFileStruct.SmokeTest != 0;
            retval.IsInventoryOnly = configFileStruct.InventoryOnly != 0;
            // The duration follows a fixed order. A smoke-test run is always 10 minutes. If both
            // days and hours are 0, the run defaults to one day. Otherwise days and hours are
            // combined, so 2 days and 6 hours gives 54 hours.
            if (retval.IsInventoryScan)
            {
                retval.Duration = new TimeSpan(0, 10, 0);
            }
            else if (0 == configFileStruct.DurationDays && 0 == configFileStruct.DurationHours)
            {
                retval.Duration = new TimeSpan(1, 0, 0, 0);
            }
            else
            {
                retval.Duration = new TimeSpan(configFileStruct.DurationDays, configFileStruct.DurationHours, 0, 0);
            }
            for (var i = 0; i < retval.Targets.Length; ++i)
            {
                // Each entry is fetched by index. Zero native pointers become null strings, so
                // Address can end up null.
                ConfigFileTargetStruct configFileTarestStruct = new ConfigFileTargetStruct();
                GetConfigFileTarget(i, ref configFileTarestStruct);
                string type = MarshalString(configFileTarestStruct.Type);
                string address = MarshalString(configFileTarestStruct.Address);
                retval.Targets[i] = new ConfigFile.TargetConfiguration();
                // If the native type is null, Protocol keeps its default value. Any type other
                // than local, ssh or windows (compared without case) becomes REMOTE_VCENTER,
                // including misspelled values.
                if (null != type)
                {
                    if (type.Equals("local", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        retval.Targets[i].Protocol = ConfigFile.TargetConfiguration.TargetProtocol.LOCAL;
                    }
                    else if (type.Equals("ssh", StringComparison.InvariantCultureIgnoreCase))
                    {
                        retval.Targets[i].Protocol = ConfigFile.TargetConfiguration.TargetProtocol.REMOTE_UNIX;
                    }
                    else if (type.Equals("windows", StringComparison.InvariantCultureIgnoreCase))
                    {
                        retval.Targets[i].Protocol = ConfigFile.TargetConfiguration.TargetProtocol.REMOTE_WINDOWS;
                    }
                    else
                    {
                        retval.Targets[i].Protocol = ConfigFile.TargetConfiguration.TargetProtocol.REMOTE_VCENTER;
                    }
                }
                // Address is set even when type is null, so an entry can have an address and a
                // default protocol.
                retval.Targets[i].Address = address;
            }
            return retval;
        }

        /// <summary>
        /// Only logs and forwards. There are no null checks, so a null argument reaches native as a
        /// null string pointer.
        /// </summary>
        public void AddTarget2(string targetTypeName, string jsonConfiguration)
        {
            LogInfo("Adding target of type " + targetTypeName);
            AddTargetV2Internal(targetTypeName, jsonConfiguration);
        }

        public void DoTarget2GenericMethod(Target target, string jsonPayload)
        {
            // A null target is sent to native as IntPtr.Zero.
            DoTarget2GenericMethodInternal(null != target ? target.Handle : IntPtr.Zero, jsonPayload);
        }

        /// <summary>
        /// Native adds the local system. The managed Target appears later, when a callback or
        /// GetTargets meets its handle.
        /// </summary>
        public void AddLocalSystemAsTarget()
        {
            LogInfo("Adding local system as syvovel target.");
            AddLocalSystem();
        }

        /// <summary>
        /// Adds a live remote target. The native property map is filled with the custom properties
        /// before the target is created, so they are present from the first connection attempt.
        /// </summary>
        public void AddRemoteTarget(string address, TargetProtocol protocol,
            RemoteTargetOptions options=RemoteTargetOptions.NO_FLAGS,
            Dictionary<string,string> customProperties=null)
        {
            if (null == address)
            {
                throw new System.ArgumentNullException("address");
            }
            // File-import and backup target kinds need their own input files. They have dedicated
            // Add…Target methods, so they are rejected here before any native state is created.
            if (protocol == TargetProtocol.PLOG_TARGET_VMAX3 
                        || protocol == TargetProtocol.PLOG_TARGET_VMAX1_2
                        || protocol == TargetProtocol.PLOG_TARGET_NETWORKER
                        || protocol == TargetProtocol.PLOG_TARGET_WELLEVEX
                        || protocol == TargetProtocol.PLOG_TARGET_TSM
                        || protocol == TargetProtocol.PLOG_TARGET_VEEAM
                        || protocol == TargetProtocol.PLOG_TARGET_AVAMAR
                        || protocol == TargetProtocol.PLOG_TARGET_COMMVAULT
                        || protocol == TargetProtocol.PLOG_TARGET_VNX
                        || protocol == TargetProtocol.PLOG_TARGET_NETBACKUP
                        )
            {
                throw new System.InvalidOperationException("Call the specific target factory method for this type of target: " + protocol.ToString());
            }
            LogInfo(System.String.Format("Adding target of type {0}", protocol));
            // The map is created even when customProperties is null, so AddRemoteTargetServer
            // always receives what CreatePropertyMap returned. Example: two entries make two
            // AddPropertyToPropertyMap calls before the target is added.
            var ptr = CreatePropertyMap();
            if (null != customProperties)
            {
                foreach (var kv in customProperties)
                {
                    AddPropertyToPropertyMap(ptr, kv.Key, kv.Value);
                }
            }
            // protocol and options go to native as their enum integer values.
            AddRemoteTargetServer(address, (int)protocol, (int)options, ptr);
        }

        /// <summary>
        /// All three strings and a live handle are required. A target whose handle
        /// CancelTargetConnection cleared is rejected with InvalidOperationException.
        /// </summary>
        public void AddCustomPropertyToTarget(Target target, string name, string value)
        {
            if (null == target)
            {
                throw new System.ArgumentNullException("target");
            }
            if (null == name)
            {
                throw new System.ArgumentNullException("name");
            }
            if (null == value)
            {
                throw new System.ArgumentNullException("value");
            }
            if (target.Handle == IntPtr.Zero)
            {
                throw new System.InvalidOperationException("target.Handle cannot be null");
            }
            AddCustomPropertyToTargetInternal(target.Handle, name, value);
        }

        /// <summary>
        /// FetchTarget calls this while it builds a target, after setting Handle, so the
        /// zero-handle check passes there.
        /// </summary>
        public bool GetPropertyFromTarget(Target target, string name)
        {
            if (null == target)
            {
                throw new System.ArgumentNullException("target");
            }
            if (null == name)
            {
                throw new System.ArgumentNullException("name");
            }
            if (target.Handle == IntPtr.Zero)
            {
                throw new System.InvalidOperationException("target.Handle cannot be null");
            }
            // The native property string is turned into a bool. A null or non-boolean value gives
            // false.
            string s = MarshalString(GetCustomPropertyFromTarget(target.Handle, name));
            return bool.TryParse(s, out var val) && val;
        }

        /// <summary>
        /// The user-cancel flag is set before the native cancel, and the handle is cleared after
        /// it. Callbacks that arrive later for this target then see WasConnectionCancelledByUser
        /// and return early. Null targets and targets with a zero handle are ignored without an
        /// error.
        /// </summary>
        public void CancelTargetConnection(Target target)
        {
            // Calling this twice is harmless: the second call finds the zero handle and returns
            // before reaching native.
            if (null == target)
            {
                return;
            }
            if (target.Handle == IntPtr.Zero)
            {
                return;
            }
            LogInfo(string.Format("User is cancelling target connection for target {0} {1}",
                target.Protocol, target.Name));
            target.WasConnectionCancelledByUser = true;
            CancelConnection(target.Handle);
            target.Handle = IntPtr.Zero;
        }

        /// <summary>
        /// Each new search invalidates the native lists behind earlier scan results. Their handles
        /// are zeroed so that StartAutoConnectToActiveDirectorySystems refuses to use them.
        /// </summary>
        public void ScanActiveDirectory(string domain, string activeDirectoryServer, bool promptForCredentials, bool serversOnly)
        {
            LogInfo(System.String.Format("Begining Active Directory Scan for SyvoVel.  Domain:{0} activeDirServer:{1} serversOnly:{2}", domain, activeDirectoryServer, serversOnly));
            // The native call takes the server before the domain, so the arguments are passed in
            // the reverse of this method's parameter order. The bool flags become 1 or 0.
            PerformActiveDirectorySearch(activeDirectoryServer, domain, promptForCredentials ? 1 : 0, serversOnly ? 1 : 0);

            // Existing ActiveDirectoryScanResults need to have their handles invalidated, since
            // the new search invalidates them.
            foreach(ActiveDirectoryScanResults sr in _scanResults)
            {
                sr.Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Only the TryToAutoConnect flag is written back. The struct is new for each entry, so its
        /// other fields go to native as zero. Index i must line up with the order
        /// OnADScanCompleteCallback used when it built Servers.
        /// </summary>
        public void StartAutoConnectToActiveDirectorySystems(ActiveDirectoryScanResults scanResults)
        {
            // A zero handle means either a later scan invalidated this result or it came from
            // auto-connect, whose results always carry a zero handle.
            if(IntPtr.Zero == scanResults.Handle)
            {
                throw new System.InvalidOperationException("This scan result handle is no longer valid.  Subsequent calls to ScanActiveDirectory() invalidate previous handles.");
            }

            // Example: with three servers and only the second marked, native receives flags 0, 1
            // and 0 at indexes 0, 1 and 2 before auto-connect starts.
            for(int i = 0; i < scanResults.Servers.Length; i++)
            {
                ActiveDirectorySystemStruct adStruct = new ActiveDirectorySystemStruct();
                adStruct.TryToAutoConnect = scanResults.Servers[i].TryToAutoConnectThisServer ? 1 : 0;
                SetActiveDirectorySystem(scanResults.Handle, i, ref adStruct);
            }

            AutoConnectToActiveDirectorySystems(scanResults.Handle);
        }

        /// <summary>
        /// Clears the native targets and the server caches. _disks, _networkInterfaces and _targets
        /// are not cleared, so entries keyed by old ids or handles stay.
        /// </summary>
        public void ResetTargetsForNewGartaTroAssetSelection()
        {
            LogInfo("Resetting for a new GartaTro asset selection");
            // After this, both VM count methods return 0 until new device callbacks rebuild
            // _servers.
            ClearAllTargets();
            _servers.Clear();
            _serversById.Clear();
        }

        /// <summary>
        /// reuseManifest goes as 1 or 0. The package progress, complete and error members below are
        /// the delegates registered for this work.
        /// </summary>
        public void BeginCreatingSiokitPackageFile(string filename, bool reuseManifest=false)
        {
            if(null == filename)
            {
                throw new System.ArgumentNullException("filename", "filename cannot be null here");
            }
            LogInfo("Beginning SIOKIT File creation process");
            BeginCreatingSiokitPackageFileInternal(filename, reuseManifest ? 1 : 0);
        }

        /// <summary>
        /// setToTrue goes to native as 1 or 0.
        /// </summary>
        public void SetAutoConnectWindowsClusterNodes(bool setToTrue)
        {
            SetAutoConnectWindowsClusterNodesInternal(setToTrue ? 1 : 0);
        }

        public void CleanManifest()
        {
            CleanManifestInternal();
        }

        /// <summary>
        /// bytesWritten and totalBytes arrive unchanged from native. Example: 250 of 1,000 bytes is
        /// 25%.
        /// </summary>
        public virtual void OnSiokitPackageFileProgress(long bytesWritten, long totalBytes)
        {
        }

        /// <summary>
        /// A zero filename pointer means the package was cancelled. The handler then gets a null
        /// filename and cancelled set to true.
        /// </summary>
        private void OnSiokitPackageFileCompleteInternal(IntPtr filenamePtr)
        {
            if (IntPtr.Zero == filenamePtr)
            {
                OnSiokitPackageFileComplete(null, true);
                return;
            }
            // A non-zero pointer is converted and logged before the handler sees the name.
            string filename = MarshalString(filenamePtr);
            LogInfo("SIOKIT File was generated: " + filename);
            OnSiokitPackageFileComplete(filename, false);
        }

        /// <summary>
        /// cancelled is true only when native passed a zero filename pointer, and the filename is
        /// then null.
        /// </summary>
        public virtual void OnSiokitPackageFileComplete(string filename, bool cancelled)
        {
        }

        /// <summary>
        /// Called with no arguments, so the handler gets no detail about the failure.
        /// </summary>
        public virtual void OnSiokitPackageFileError()
        {
        }

        /// <summary>
        /// The native string list is filled and passed to the upload call, then freed once that
        /// call returns. Null entries are rejected before the native upload starts.
        /// </summary>
        public void UploadSiokits(string[] filenames, string projectName)
        {
            if (null == filenames)
            {
                throw new System.ArgumentNullException("filenames", "filenames cannot be null here");
            }
            if (null == projectName)
            {
                throw new System.ArgumentNullException("projectName", "projectName cannot be null here");
            }
            LogInfo("Uploading SIOKIT(s)");

            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach (var filename in filenames)
                {
                    if (null == filename)
                    {
                        // Throwing here still frees the list through finally, and nothing has been
                        // uploaded yet.
                        throw new System.ArgumentException("filenames cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                UploadSiokitsInternal(stringList, projectName);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// Forwards to native only. _disks, _servers and the other managed caches keep their
        /// entries.
        /// </summary>
        public void InvalidateMachinesAndDevices()
        {
            InvalidateMachinesAndDevicesInternal();
        }

		/// <summary>
		/// Only the project name is sent. The captured data to upload is held on the native side.
		/// </summary>
		public void BeginUploadingTargetDataToWebApi(string projectName)
		{
			if(null == projectName)
			{
				throw new System.ArgumentNullException("projectName", "projectName cannot be null here");
			}
			LogInfo("Beginning to upload captured target data to Uploader API");
			BeginUploadingTargetDataToWebApiInternal(projectName);
		}

        /// <summary>
        /// estimatedTimeRemaining is meaningful only when haveEstimatedTime is true.
        /// </summary>
        public virtual void OnUploaderWebApiProgress(double percentComplete, TimeSpan estimatedTimeRemaining, bool haveEstimatedTime)
        {
        }

        /// <summary>
        /// estimatedTimeRemaining arrives in TimeSpan ticks. haveEstimatedTime is 0 when the
        /// estimate should be ignored.
        /// </summary>
        public void OnUploaderWebApiProgressInternal(double percentComplete, long estimatedTimeRemaining, int haveEstimatedTime)
        {
            // Example: 300,000,000 ticks becomes a 30-second TimeSpan.
            TimeSpan span = new TimeSpan(estimatedTimeRemaining);
            OnUploaderWebApiProgress(percentComplete, span, haveEstimatedTime != 0);
        }

        /// <summary>
        /// status is logged as the raw integer, then cast straight to UploadWebApiCompleteStatus,
        /// so its numbering must match native.
        /// </summary>
        void OnUploaderWebApiCompleteInternal(int status)
        {
            LogInfo(string.Format("Uploading of collected target data to GartaTro is now complete.  Status:{0}", status));
            OnUploaderWebApiComplete((UploadWebApiCompleteStatus)status);
        }

		public virtual void OnUploaderWebApiComplete(UploadWebApiCompleteStatus status)
		{
		}

        /// <summary>
        /// serverSslCertInvalid is true only for native reason 1. reconnecting is true for any
        /// nonzero native flag.
        /// </summary>
        public virtual void OnUploaderWebApiError(string errorMsgForDisplay, bool reconnecting, bool serverSslCertInvalid)
        {
        }

        /// <summary>
        /// reason 1 is reported to the handler as an invalid server SSL certificate. Every other
        /// reason is reported as false.
        /// </summary>
        public void OnUploaderWebApiErrorInternal(IntPtr errorMsgForDisplay, int reconnecting, int reason)
        {
            // A zero message pointer gives null. The log line then ends after its prefix, and the
            // handler receives null.
            string msg = MarshalString(errorMsgForDisplay);
            LogInfo("Uploading to GartaTro failed: " + msg);
            OnUploaderWebApiError(msg, reconnecting != 0, reason==1);
        }

        public void PauseUpload()
        {
            PauseUploadInternal();
        }

        public void ResumeUpload()
        {
            ResumeUploadInternal();
        }

        /// <summary>
        /// The cancel is logged before it is forwarded.
        /// </summary>
        public void CancelUpload()
        {
            LogInfo("Upload cancelled");
            CancelUploadInternal();
        }

        /// <summary>
        /// Logged before forwarding, like CancelUpload.
        /// </summary>
        public void CancelSiokit()
        {
            LogInfo("SIOKIT creation cancelled");
            CancelSiokitInternal();
        }

        /// <summary>
        /// All the string-list import methods follow the same pattern: build a native list, reject
        /// null entries, make the native call, then free the list. The native call must finish
        /// using the list before it returns.
        /// </summary>
        public void AddVmax1_2Target(string symapidbbinFilename, string[] telemetryFiles)
        {
            if (null == symapidbbinFilename)
            {
                throw new System.ArgumentNullException("symapidbbinFilename");
            }
            if (null == telemetryFiles)
            {
                throw new System.ArgumentNullException("telemetryFiles");
            }

            // Both argument checks run before any native object is created, so a null argument
            // leaves nothing to free.
            LogInfo("Performing a VMAX-1-2 collection");

            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach (var filename in telemetryFiles)
                {
                    if (null == filename)
                    {
                        throw new System.ArgumentException("telemetryFiles cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                AddVmax1_2TargetInternal(symapidbbinFilename, stringList);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// Same list pattern as the method above: the main file name goes by value and the second
        /// file set goes through the native list.
        /// </summary>
        public void AddVmax3Target(string symapidbbinFilename, string[] dcfgzFiles)
        {
            if (null == symapidbbinFilename)
            {
                throw new System.ArgumentNullException("symapidbbinFilename");
            }
            if (null == dcfgzFiles)
            {
                throw new System.ArgumentNullException("dcfgzFiles");
            }

            LogInfo("Performing a VMAX-3 collection");

            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach (var filename in dcfgzFiles)
                {
                    if (null == filename)
                    {
                        throw new System.ArgumentException("dcfgzFiles cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                AddVmax3TargetInternal(symapidbbinFilename, stringList);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// Despite the extra V in its name, this method adds a Hitachi target.
        /// </summary>
        public void AddVHitachiTarget(string[] captureFiles)
        {
            if(null == captureFiles)
            {
                throw new System.ArgumentNullException("captureFiles");
            }
            // The array check runs first, so a null array creates no native list.
            LogInfo("Performing a Hitachi collection");
            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach(var filename in captureFiles)
                {
                    if(null == filename)
                    {
                        throw new System.ArgumentException("captureFiles cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                AddHitachiTargetInternal(stringList);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// Same pattern with a main archive name plus a list of data files. A null entry in the
        /// list throws and the list is still freed.
        /// </summary>
        public void AddVnxTarget(string spCollectZipFilename, string[] narFiles)
        {
            if (null == spCollectZipFilename)
            {
                throw new System.ArgumentNullException("spCollectZipFilename");
            }
            if (null == narFiles)
            {
                throw new System.ArgumentNullException("narFiles");
            }

            LogInfo("Performing a VNX collection");

            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach (var filename in narFiles)
                {
                    if (null == filename)
                    {
                        throw new System.ArgumentException("narFiles cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                AddVnxTargetInternal(spCollectZipFilename, stringList);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// Single-file imports skip the native list and pass the name directly. Only null is
        /// rejected; whether the file exists is not checked here.
        /// </summary>
        public void AddAvamarTarget(string sqlgzFilename)
        {
            if (null == sqlgzFilename)
            {
                throw new System.ArgumentNullException("sqlgzFilename");
            }

            LogInfo("Performing an Avamar collection");

            AddAvamarTargetInternal(sqlgzFilename);
        }

        /// <summary>
        /// Same single-file pattern as the method above.
        /// </summary>
        public void AddCommvaultTarget(string dmpFilename)
        {
            if (null == dmpFilename)
            {
                throw new System.ArgumentNullException("dmpFilename");
            }

            LogInfo("Performing a Commvault collection");

            AddCommvaultTargetInternal(dmpFilename);
        }
        
        /// <summary>
        /// Same single-file pattern, with only a null check before the native call.
        /// </summary>
        public void AddVeeamTarget(string dmpFilename)
        {
            if (null == dmpFilename)
            {
                throw new System.ArgumentNullException("dmpFilename");
            }

            LogInfo("Performing a Veeam collection");

            AddVeeamTargetInternal(dmpFilename);
        }

        /// <summary>
        /// List-only import: there is no separate main file, so only the array and its entries are
        /// checked.
        /// </summary>
        public void AddNetbackupTarget(string[] netbackupFiles)
        {
            if (null == netbackupFiles)
            {
                throw new System.ArgumentNullException("netbackupFiles");
            }
            LogInfo("Performing a Netbackup collection");
            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach (var filename in netbackupFiles)
                {
                    if (null == filename)
                    {
                        throw new System.ArgumentException("netbackupFiles cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                AddNetbackupTargetInternal(stringList);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// Same list-only pattern as the method above.
        /// </summary>
        public void AddNetworkerTarget(string[] networkerFiles)
        {
            if (null == networkerFiles)
            {
                throw new System.ArgumentNullException("networkerFiles");
            }
            LogInfo("Performing a Networker collection");
            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach (var filename in networkerFiles)
                {
                    if (null == filename)
                    {
                        throw new System.ArgumentException("networkerFiles cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                AddNetworkerTargetInternal(stringList);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// Same list-only pattern. The list is freed in finally even when an entry is null.
        /// </summary>
        public void AddTsmTarget(string[] tsmFiles)
        {
            if (null == tsmFiles)
            {
                throw new System.ArgumentNullException("tsmFiles");
            }
            LogInfo("Performing a TSM collection");
            IntPtr stringList = CreateStringListInternal();
            if (IntPtr.Zero == stringList)
            {
                throw new System.InvalidOperationException("CreateStringListInternal() returned null ptr");
            }
            try
            {
                foreach (var filename in tsmFiles)
                {
                    if (null == filename)
                    {
                        throw new System.ArgumentException("tsmFiles cannot contain a null entry");
                    }
                    AddStringToListInternal(stringList, filename);
                }
                AddTsmTargetInternal(stringList);
            }
            finally
            {
                FreeStringListInternal(stringList);
            }
        }

        /// <summary>
        /// TimeSpan ticks are 100 ns units. For example, 1 day is 864,000,000,000 ticks, and that
        /// value goes to native unchanged.
        /// </summary>
        public void StartCapture(bool useWebService, bool includeApps, TimeSpan collectForDuration)
        {
            LogInfo("Starting a performance capture");
            BeginCapture(useWebService, includeApps, (ulong)collectForDuration.Ticks);
        }

        public void CancelCollectorRun()
        {
            // The cancel is logged before being forwarded. No managed state is reset here.
            LogInfo("User cancelling a performance run capture");
            CancelCapture();
        }

        /// <summary>
        /// The SecureString is copied into unmanaged memory only for the duration of the native
        /// call. It is then zeroed and freed. Native code has to copy the password during the call
        /// and must not keep the pointer. A null password is sent as IntPtr.Zero.
        /// </summary>
        public void SetTargetCredentials(string username, System.Security.SecureString password)
        {
            if (null == username)
            {
                throw new System.ArgumentNullException("username");
            }
            if (null != password)
            {
                // The copy is a UTF-16 block in unmanaged memory. ZeroFreeGlobalAllocUnicode
                // overwrites it before releasing it.
                IntPtr pass = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(password);
                SetCredentials(username, pass);
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pass);
            }
            else
            {
                SetCredentials(username, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Each secret is copied to unmanaged memory only if it is present. Missing secrets go to
        /// native as IntPtr.Zero. After the call, only the non-zero pointers are zeroed and freed.
        /// </summary>
        public void SetTargetCredentials(string username, System.Security.SecureString password,
            System.Security.SecureString sudoPassword, string suUsername, System.Security.SecureString suPassword)
        {
            if (null == username)
            {
                throw new System.ArgumentNullException("username");
            }
            IntPtr passPtr = IntPtr.Zero;
            IntPtr sudoPassPtr = IntPtr.Zero;
            IntPtr suPassPtr = IntPtr.Zero;
            if (null != password)
            {
                passPtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(password);
            }
            if (null != sudoPassword)
            {
                sudoPassPtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(sudoPassword);
            }
            if (null != suPassword)
            {
                suPassPtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(suPassword);
            }
            // suUsername may be null, which reaches native as a null string pointer, unlike
            // username, which is checked above.
            SetCredentialsLinuxInternal(username, passPtr, sudoPassPtr, suUsername, suPassPtr);
            if (IntPtr.Zero != passPtr)
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(passPtr);
            }
            if (IntPtr.Zero != sudoPassPtr)
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(sudoPassPtr);
            }
            if (IntPtr.Zero != suPassPtr)
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(suPassPtr);
            }
        }

        /// <summary>
        /// A null password is passed as IntPtr.Zero, and usedCached is still forwarded.
        /// </summary>
        public void SetTargetSudoPassword(System.Security.SecureString password, bool usedCached)
        {
            if (null != password)
            {
                var pw = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(password);
                SetSudoPassword(pw, usedCached);
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pw);
            }
            else
            {
                SetSudoPassword(IntPtr.Zero, usedCached);
            }
        }

        public void SetEvtetoTargetDoNotUseClientSslCert(Target target)
        {
            // A target whose handle was cleared is skipped without an error, unlike
            // EvtetoLoadSslCertsFromFilenames, which throws in that case.
            if (null == target)
            {
                throw new System.ArgumentNullException("target");
            }
            if (target.Handle == IntPtr.Zero)
            {
                return;
            }
            EvtetoDoNotUseClientSslCert(target.Handle);
        }

        /// <summary>
        /// Behaves like the method above: it throws for a null target and does nothing for a zero
        /// handle.
        /// </summary>
        public void EvtetoShowWindowsCredentialStoreAndLetUserPickSslClientCert(Target target)
        {
            if (null == target)
            {
                throw new System.ArgumentNullException("target");
            }
            if (target.Handle == IntPtr.Zero)
            {
                return;
            }
            ShowWindowsCredentialStoreAndLetUserPickSslClientCert(target.Handle);
        }

        /// <summary>
        /// The native integer result is cast straight to the enum, so both sides have to agree on
        /// the numeric values.
        /// </summary>
        public TargetManagerEvtetoSetCertFromFilenamesResult EvtetoLoadSslCertsFromFilenames(Target target, string[] filenames)
        {
            if (null == target)
            {
                throw new System.ArgumentNullException("target");
            }
            if (null == filenames)
            {
                throw new System.ArgumentNullException("filenames");
            }
            if (target.Handle == IntPtr.Zero)
            {
                throw new System.InvalidOperationException("target.Handle cannot be null");
            }
            // The array length is passed so native reads exactly that many names. An empty array
            // sends 0.
            int val = EvtetoLoadCertsFromFilenames(target.Handle, filenames, filenames.Length);
            return ((TargetManagerEvtetoSetCertFromFilenamesResult)val);
        }

        /// <summary>
        /// Unlike the two cert-choice methods above, a zero handle throws here.
        /// </summary>
        public void EvtetoRetryConnectionAfterSettingCerts(Target target)
        {
            if (null == target)
            {
                throw new System.ArgumentNullException("target");
            }
            if (target.Handle == IntPtr.Zero)
            {
                throw new System.InvalidOperationException("target.Handle cannot be null");
            }
            EvtetoRetryConnection(target.Handle);
        }

        /// <summary>
        /// A zero pointer gives an empty string, not null.
        /// </summary>
        public string GetCRName()
        {
            IntPtr ptr = GetCollectorRunName();
            if (IntPtr.Zero == ptr)
            {
                return string.Empty;
            }
            return MarshalString(ptr);
        }

        /// <summary>
        /// A null array does nothing. The handles are sent in the same order as the disks.
        /// </summary>
        public void RemoveDisks(Disk[] disks)
        {
            if (null == disks)
            {
                return;
            }
            var ptrs = new IntPtr[disks.Length];
            for (var i = 0; i < ptrs.Length; ++i)
            {
                // Each Disk's current Handle is copied. A null element throws
                // NullReferenceException before any native call.
                ptrs[i] = disks[i].Handle;
            }
            RemoveDevices(ptrs, ptrs.Length);
        }

        /// <summary>
        /// Converts a native UTF-16 string. A null pointer becomes null, never an empty string.
        /// </summary>
        internal static string MarshalString(IntPtr ptr)
        {
            if (IntPtr.Zero == ptr)
            {
                return null;
            }
            return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr);
        }

        /// <summary>
        /// The file must exist on disk before native sees the name. Only a native result of 1 means
        /// supported.
        /// </summary>
        public bool IsSymapiDbSupported(string filename)
        {
            if (null == filename)
            {
                throw new System.ArgumentNullException("filename");
            }
            if (!System.IO.File.Exists(filename))
            {
                throw new System.IO.FileNotFoundException(filename);
            }
            return IsSymapiDbSupportedInternal(filename) == 1;
        }

        /// <summary>
        /// filename is checked before symId, so when both are null the exception names filename.
        /// </summary>
        public bool IsSymIdInDb(string symId, string filename)
        {
            if (null == filename)
            {
                throw new System.ArgumentNullException("filename");
            }
            if (null == symId)
            {
                throw new System.ArgumentNullException("symId");
            }
            if (!System.IO.File.Exists(filename))
            {
                throw new System.IO.FileNotFoundException(filename);
            }
            return IsSymIdInDbInternal(symId, filename) == 1;
        }

        /// <summary>
        /// symId stays null unless the file validates. The validator is freed in finally, so it is
        /// released even if reading the id throws. A validator that cannot be allocated counts as
        /// an invalid file.
        /// </summary>
        public bool IsVmaxTelemetryFileValid(string filename, out string symId)
        {
            if (null == filename)
            {
                throw new System.ArgumentNullException("filename");
            }
            symId = null;
            if (!System.IO.File.Exists(filename))
            {
                throw new System.IO.FileNotFoundException(filename);
            }

            IntPtr validator = AllocVmaxTelemFileValidatorInternal(filename);
            if (IntPtr.Zero == validator)
            {
                return false;
            }
            try
            {
                bool retval = IsVmaxTelemFileValidInternal(validator) == 1;
                if (retval)
                {
                    // The id is copied into a managed string before finally frees the validator,
                    // so symId stays valid afterwards.
                    symId = MarshalString(GetSymIdFromVmaxTelemValidatorInternal(validator));
                }
                return retval;
            }
            finally
            {
                FreeVmaxTelemFileValidatorInternal(validator);
            }
        }

        /// <summary>
        /// A code of 0 means valid and leaves errorMessage null. Any other code reads the native
        /// message. The code is cast to AvamarValidationStatus, so the enum order must match the
        /// native numbering.
        /// </summary>
        public AvamarValidationStatus IsAvamarFileValid(string filename, ref string errorMessage)
        {
            // Unlike the telemetry check, a validator that cannot be created throws here instead
            // of returning a result.
            if (null == filename)
            {
                throw new System.ArgumentNullException("filename");
            }
            if (!System.IO.File.Exists(filename))
            {
                throw new System.IO.FileNotFoundException(string.Format("The file {0} was not found", filename));
            }
            IntPtr ptr = InitializeAvamarValidationInternal(filename);
            if (IntPtr.Zero == ptr)
            {
                throw new System.InvalidOperationException("Null ptr returned by avamar validation code");
            }
            try
            {
                int code = GetAvamarValidationInternal(ptr);
                if (0 != code)
                {
                    errorMessage = MarshalString(GetAvamarErrorMsgInternal(ptr));
                }
                else
                {
                    errorMessage = null;
                }
                // Example: a native code of 2 returns the third enum member, and errorMessage has
                // already been filled from native.
                return (AvamarValidationStatus)code;
            }
            finally
            {
                if (IntPtr.Zero != ptr)
                {
                    FreeAvamarValidationInternal(ptr);
                }
            }
        }

        /// <summary>
        /// Only a native result of exactly 1 means the file is valid.
        /// </summary>
        public bool IsNarFileValid(string filename)
        {
            if (null == filename)
            {
                throw new System.ArgumentNullException("filename");
            }
            if (!System.IO.File.Exists(filename))
            {
                throw new System.IO.FileNotFoundException("filename");
            }
            return (IsNarFileValidInternal(filename) == 1);
        }
        #region private methods
        /// <summary>
        /// A native status of 1 means the lookup failed, and no URL is given. Otherwise the library
        /// is asked whether this collector is the latest. Only when it is not is the download page
        /// URL read.
        /// </summary>
        private void OnGetCollectorInfoResponseInternal(int status)
        {
            if (1 == status)
            {
                OnGetCollectorInfoResponse(new GetCollectorInfoResponse(GetCollectorInfoResponse.STATUS.FAILED_TO_GET_COLLECTOR_INFO, null));
                return;
            }
            int isLatest = IsCollectorLatestInternal();
            if (1 == isLatest)
            {
                OnGetCollectorInfoResponse(new GetCollectorInfoResponse(GetCollectorInfoResponse.STATUS.THIS_IS_LATEST_COLLECTOR, null));
                return;
            }
            // The URL pointer may be zero, which gives a null DownloadUrl with the new-version
            // status.
            OnGetCollectorInfoResponse(new GetCollectorInfoResponse(GetCollectorInfoResponse.STATUS.NEW_COLLECTOR_AVAILABLE,
                MarshalString(GetUrlForLatestCollectorDownloadPageInternal())));
        }

        /// <summary>
        /// There are no null checks, so both strings are sent as given.
        /// </summary>
        public void BeginCheckCollectorUpdate(string collectorType, string versionnumber)
        {
            BeginAutoCheckForNewerCollectorInternal(collectorType, versionnumber);
        }

        /// <summary>
        /// The default does nothing, so the result of a version check is dropped unless this is
        /// overridden.
        /// </summary>
        public virtual void OnGetCollectorInfoResponse(GetCollectorInfoResponse response)
        {
        }

        /// <summary>
        /// The resulting file names come back through the inventory-saved delegate registered at
        /// initialization.
        /// </summary>
        public void SaveInventory()
        {
            LogInfo("Generating the Inventory-Only Excel file.");
            SaveInventoryInternal();
        }

        /// <summary>
        /// A zero list means the hook is not called at all. Otherwise names keep native order; for
        /// example, a list of two names gives a two-entry List, and zero entries become null.
        /// </summary>
        void OnInventorySavedInternal(IntPtr listOfFilenames)
        {
            if (IntPtr.Zero == listOfFilenames)
            {
                return;
            }
            int count = GetStringListSize(listOfFilenames);
            List<string> filenames = new List<string>();
            for (var i = 0; i < count; ++i)
            {
                filenames.Add(MarshalString(GetStringListValueInternal(listOfFilenames, i)));
            }
            OnInventorySaved(filenames);
        }

        public virtual void OnInventorySaved(List<string> filenames)
        {
        }

        /// <summary>
        /// The default answer is CANCEL. The wrapper casts whichever answer is given to int for
        /// native.
        /// </summary>
        public virtual MessageBoxPromptResult OnPromptUserForUnityServicePassword(string targetDisplayName)
        {
            return MessageBoxPromptResult.CANCEL;
        }

        /// <summary>
        /// A zero name pointer gives a null display name.
        /// </summary>
        public int OnPromptUserForUnityServicePasswordInternal(IntPtr targetDisplayNamePtr)
        {
            string s = MarshalString(targetDisplayNamePtr);
            return (int)OnPromptUserForUnityServicePassword(s);
        }

        /// <summary>
        /// The default answer is CANCEL, so without an override the range prompt always declines.
        /// </summary>
        public virtual MessageBoxPromptResult OnPromptForUnityArchiveRange(string targetDisplayName, DateTime begin, TimeSpan duration)
        {
            return MessageBoxPromptResult.CANCEL;
        }

        /// <summary>
        /// begin is in DateTime ticks and is read as UTC. duration is in TimeSpan ticks.
        /// </summary>
        public int OnPromptForUnityArchiveRangeInternal(IntPtr targetDisplayNamePtr, long begin, long duration)
        {
            string s = MarshalString(targetDisplayNamePtr);
            return (int)OnPromptForUnityArchiveRange(s, new DateTime(begin, DateTimeKind.Utc),
                new TimeSpan(duration));
        }

        /// <summary>
        /// Uses the same copy, zero and free pattern as SetTargetCredentials. A null password sends
        /// IntPtr.Zero.
        /// </summary>
        public void SetUnityServicePassword(System.Security.SecureString password)
        {
            if (null != password)
            {
                IntPtr ptrPass = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(password);
                SetUnityServicePasswordInternal(ptrPass);
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptrPass);
            }
            else
            {
                SetUnityServicePasswordInternal(IntPtr.Zero);
            }
        }

        /// <summary>
        /// begin.Ticks is sent as it is, whatever its Kind. The prompt side reads it back as UTC.
        /// </summary>
        public void SetUnityArchiveRange(DateTime begin, TimeSpan duration)
        {
            SetUnityArchiveRangeInternal(begin.Ticks, duration.Ticks);
        }

        /// <summary>
        /// Releases the thread waiting in WaitUntilTargetManagerIsShutdown. An override that skips
        /// the base call leaves that waiter blocked.
        /// </summary>
        protected virtual void OnTargetManagerShutdown()
        {
            LogInfo("OnTargetManagerShutdown()");
            _waitUntilShutdown.Set();
        }

        /// <summary>
        /// Bound to native through its delegate. status and filename pass through unchanged.
        /// </summary>
        protected virtual void OnCollectorRunCompleted(int status, string filename)
        {
        }

        /// <summary>
        /// Reached for a duplicate even if the user cancelled that target, because its wrapper
        /// checks only for a zero handle.
        /// </summary>
        protected virtual void OnDuplicateTargetErrorDuringDiscovery(Target duplicate, string title, string error)
        {
        }

        /// <summary>
        /// Receives the web-service flag as a bool and the duration already converted from ticks.
        /// </summary>
        protected virtual void OnCollectorRunStarted(bool willConnectToWebService, TimeSpan duration)
        {
        }

        protected virtual void OnTarget2GenericCallback(Target target, string topic, string jsonPayload)
        {
        }

        /// <summary>
        /// Callbacks with a zero target are dropped. Callbacks for targets the user cancelled are
        /// ignored.
        /// </summary>
        private void OnTarget2GenericCallbackPrivate(IntPtr targetPtr, string topic, string optionalJson)
        {
            if(IntPtr.Zero == targetPtr)
            {
                return;
            }
            // FetchTarget may create and cache a Target for a handle seen here for the first time.
            Target target = FetchTarget(targetPtr);
            if(target.WasConnectionCancelledByUser)
            {
                return;
            }
            OnTarget2GenericCallback(target, topic, optionalJson);
        }

        private void OnCollectorRunStartedInternal(int willConnectToWebService, long durationTicks)
        {
            // Example: 36,000,000,000 ticks becomes a one-hour TimeSpan. Any nonzero flag means
            // the web service will be used.
            OnCollectorRunStarted(willConnectToWebService != 0, new TimeSpan(durationTicks));
        }


        /// <summary>
        /// Builds a managed view of the native AD list and keeps the native pointer as Handle, so
        /// that auto-connect can write back into it. A negative count is treated as no result. The
        /// result is remembered so a later search can invalidate it.
        /// </summary>
        private void OnADScanCompleteCallback(IntPtr listActiveDirectorySystemPtr)
        {
            if (IntPtr.Zero == listActiveDirectorySystemPtr)
            {
                return;
            }
            int servers = GetActiveDirectorySystemListCount(listActiveDirectorySystemPtr);
            if(servers < 0)
            {
                return;
            }
            ActiveDirectoryScanResults retval = new ActiveDirectoryScanResults();
            ServerDescriptionFromActiveDirectory[] list = new ServerDescriptionFromActiveDirectory[servers];
            retval.Servers = list;
            retval.Handle = listActiveDirectorySystemPtr;
            for (int i = 0; i < servers; ++i)
            {
                ActiveDirectorySystemStruct adServer = new ActiveDirectorySystemStruct();
                GetActiveDirectorySystem(listActiveDirectorySystemPtr, i, ref adServer);
                ServerDescriptionFromActiveDirectory serverDesc = new ServerDescriptionFromActiveDirectory();
                // Scan entries start with all flags false and an empty Status. Only
                // TryToAutoConnectThisServer is read back by
                // StartAutoConnectToActiveDirectorySystems.
                serverDesc.DidConnectionFail = false;
                serverDesc.Hostname = MarshalString(adServer.Hostname);
                serverDesc.Index = i;
                serverDesc.Name = MarshalString(adServer.Name);
                serverDesc.OperatingSystem = MarshalString(adServer.OperatingSystem);
                // Each entry points back to its owning results object, so a handler can reach
                // Handle from a single server.
                serverDesc.ScanResults = retval;
                serverDesc.Status = string.Empty;
                serverDesc.TryToAutoConnectThisServer = false;
                serverDesc.WasConnectionAttempted = false;
                list[i] = serverDesc;
            }
            // The result is added before the handler runs, so a new scan started inside the
            // handler already zeroes this result's handle.
            _scanResults.Add(retval);
            OnActiveDirectoryScanComplete(retval);
        }

        /// <summary>
        /// The handle here is always IntPtr.Zero. These results describe the outcome of an
        /// auto-connect and cannot be passed back to StartAutoConnectToActiveDirectorySystems.
        /// </summary>
        private void OnAdAutoAddTargetsCompleteCallback(IntPtr listServerStatusPtr)
        {
            if(IntPtr.Zero == listServerStatusPtr)
            {
                return;
            }
            int servers = GetActiveDirectorySystemListCount(listServerStatusPtr);
            if(servers < 0)
            {
                return;
            }
            ActiveDirectoryScanResults retval = new ActiveDirectoryScanResults();
            ServerDescriptionFromActiveDirectory[] list = new ServerDescriptionFromActiveDirectory[servers];
            retval.Servers = list;
            retval.Handle = IntPtr.Zero;
            for(int i = 0; i < servers; ++i)
            {
                ActiveDirectorySystemStruct adSystem = new ActiveDirectorySystemStruct();
                GetActiveDirectorySystem(listServerStatusPtr, i, ref adSystem);
                ServerDescriptionFromActiveDirectory desc = new ServerDescriptionFromActiveDirectory();
                // The flags and Status come from native here, unlike the scan callback, which
                // fills defaults.
                desc.DidConnectionFail = adSystem.DidConnectionFail != 0;
                desc.Hostname = MarshalString(adSystem.Hostname);
                desc.Index = i;
                desc.Name = MarshalString(adSystem.Name);
                desc.OperatingSystem = MarshalString(adSystem.OperatingSystem);
                desc.ScanResults = retval;
                desc.Status = MarshalString(adSystem.Status);
                desc.TryToAutoConnectThisServer = false;
                desc.WasConnectionAttempted = adSystem.WasConnectionAttempted != 0;
                // A connection that was attempted and did not fail must come with a target
                // pointer. A zero pointer in that state throws instead of leaving ConnectedTarget
                // unset.
                if (desc.WasConnectionAttempted && !desc.DidConnectionFail)
                {
                    if (IntPtr.Zero == adSystem.ConnectedTargetPtr)
                    {
                        throw new System.InvalidOperationException("adSystem.ConnectetTargetPtr cannot be null if the connection succeeded!");
                    }
                    // FetchTarget caches the target, so later callbacks for the same handle report
                    // this same object.
                    desc.ConnectedTarget = FetchTarget(adSystem.ConnectedTargetPtr);
                }
                list[i] = desc;
            }
            // This result is not added to _scanResults, because its Handle is already zero.
            OnActiveDirectoryAutoConnectComplete(retval);
        }

        private void OnNewPollResultsCallback(IntPtr pollResults)
        {
            if (pollResults == IntPtr.Zero)
            {
                return;
            }
            // The native time remaining is in TimeSpan ticks.
            TimeSpan remaining = new TimeSpan((long)GetTimeRemainingInCollection());
            TargetProgressReport report = new TargetProgressReport();
            // TARGET_CONNECTED is the starting value and changes only for the error statuses
            // checked below.
            report.TargetStatus = TargetStatus.TARGET_CONNECTED;
            // Web service status is mapped as 0 for not used and 1 for connected. Any other value
            // counts as dropped.
            int wsStatus = GetWebServiceStatus();
            if (0 == wsStatus)
            {
                report.WebServiceStatus = WebServiceStatus.WEBSERVICE_NOT_USED;
            }
            else if (1 == wsStatus)
            {
                report.WebServiceStatus = WebServiceStatus.WEBSERVICE_CONNECTED;
            }
            else
            {
                report.WebServiceStatus = WebServiceStatus.WEBSERVICE_DROPPED;
            }
            Target target = null;
            // The target is taken from the poll results, not from any earlier callback.
            IntPtr targetPtr = GetTargetFromPollResults(pollResults);
            // Poll results must belong to a target already known to this object. An unknown handle
            // throws instead of creating a Target.
            if(!_targets.TryGetValue(targetPtr, out target))
            {
                throw new System.InvalidOperationException("OnNewPollResultsCallback(): Unknown target handle.");
            }
            report.Target = target;
            if (null != target)
            {
                int status = GetTargetStatus(target.Handle);
                // A native target status of 4 or 5 is reported as TARGET_ERROR. Every other status
                // keeps TARGET_CONNECTED.
                if(4 == status || 5 == status)
                {
                    report.TargetStatus = TargetStatus.TARGET_ERROR;
                }
            }
            // The handler is called for every non-zero poll, whatever the statuses turned out to
            // be.
            OnTargetProgressReport(report);
        }

        /// <summary>
        /// Iterates over the new devices/machines creating the Disk and Server items.
        /// </summary>
        /// <remarks>
        /// Note that we keep references to the new Disk and Server objects in _disks and
        /// _serversById.
        /// </remarks>
        /// <param name="newDeviceListPtr">new native device list</param>
        private void OnNewDeviceCallback(IntPtr targetPtr, IntPtr newDeviceListPtr)
        {
            if (IntPtr.Zero == targetPtr)
            {
                return;
            }
            if (IntPtr.Zero == newDeviceListPtr)
            {
                return;
            }
            // FetchTarget throws for an unknown zero handle, but the check above has already
            // returned in that case. The name is re-read on each device batch and overwrites the
            // cached one.
            Target target = FetchTarget(targetPtr);
            target.Name = MarshalString(GetTargetName(targetPtr));
            // Example: a count of 3 where the second device handle is zero gives disks[0] and
            // disks[2] filled and disks[1] null.
            int countOfNewDevices = GetCountOfNewDevices(newDeviceListPtr);
            // The array is sized to the native count. Entries skipped for a zero device or machine
            // pointer stay null, so handlers of OnDisksDiscovered must expect null slots.
            Disk[] disks = new Disk[countOfNewDevices];
            for (int i = 0; i < countOfNewDevices; ++i)
            {
                IntPtr devicePtr = GetNewDeviceHandleFromList(newDeviceListPtr, i);
                if (IntPtr.Zero == devicePtr)
                {
                    continue;
                }
                DeviceStruct deviceStruct = new DeviceStruct();
                GetDeviceFromHandle(devicePtr, ref deviceStruct);
                if (IntPtr.Zero == deviceStruct.MachinePtr)
                {
                    continue;
                }
                Disk newDisk = new Disk();
                // The Disk is placed in the array before its fields are set. Both refer to the
                // same object, so the array sees the later assignments.
                disks[i] = newDisk;
                // Capacities are blocks multiplied by block size. For example, 2,000,000 blocks of
                // 512 bytes gives 1,024,000,000 bytes. The multiplication is unchecked ulong, so
                // an overflow wraps instead of throwing.
                newDisk.CapacityBytes = deviceStruct.Blocks * deviceStruct.BlockSize;
                newDisk.CapacityFree = deviceStruct.BlocksFree * deviceStruct.BlockSize;
                newDisk.CapacityUsed = deviceStruct.BlocksUsed * deviceStruct.BlockSize;
                newDisk.ClusterId = deviceStruct.ClusterId;
                newDisk.Id = deviceStruct.Id;
                newDisk.Handle = devicePtr;
                // The struct notes that this can be a user label, not the volume name. A zero
                // pointer gives null.
                newDisk.Name = MarshalString(deviceStruct.NamePtr);
                newDisk.SerialNumber = MarshalString(deviceStruct.SerialNumberPtr);
                Server newServer = null;
                // A machine is built only once, keyed by its native pointer. Later disks on the
                // same machine reuse the same Server, so its network list is read only the first
                // time.
                if (!_servers.TryGetValue(deviceStruct.MachinePtr, out newServer))
                {
                    newServer = new Server();
                    MachineStruct machineStruct = new MachineStruct();
                    GetMachineFromHandle(deviceStruct.MachinePtr, ref machineStruct);
                    newServer.CpuCount = machineStruct.Cpus;
                    newServer.CpuDescription = MarshalString(machineStruct.CpuDescription);
                    newServer.CpuTotalCores = machineStruct.TotalCores;
                    newServer.Domain = MarshalString(machineStruct.Domain);
                    newServer.GuestVMCount = machineStruct.GuestVMCount;
                    // Guest VM performance is taken from the owning target's property when the
                    // Server is first built. GetCountVMsUnderPerformanceCollection relies on this
                    // value.
                    newServer.IsGuestVMPerfEnabled = target.CaptureGuestVMPerformance;
                    newServer.HostsVMs = machineStruct.HostsVMs != 0;
                    newServer.Id = machineStruct.Id;
                    newServer.Interfaces100Mb = machineStruct.Interfaces100Mb;
                    newServer.Interfaces10Gb = machineStruct.Interfaces10Gb;
                    newServer.Interfaces1Gb = machineStruct.Interfaces1Gb;
                    newServer.IsVirtual = machineStruct.IsVirtual != 0;
                    newServer.Manufacturer = MarshalString(machineStruct.Manufacturer);
                    newServer.Model = MarshalString(machineStruct.Model);
                    newServer.Name = MarshalString(machineStruct.Name);
                    newServer.NoSupportSaturatedCores = machineStruct.NoSupportSaturatedCores != 0;
                    newServer.NoSupportSplitLatency = machineStruct.NoSupportSplitLatency != 0;
                    newServer.NoSuppportQueueDepth = machineStruct.NoSupportQueueDepth != 0;
                    newServer.OperatingSystem = MarshalString(machineStruct.OperatingSystem);
                    newServer.PhysicalMemoryMBs = machineStruct.PhysicalMemoryMBs;
                    newServer.ServiceTag = MarshalString(machineStruct.ServiceTag);
                    newServer.ClusterName = MarshalString(machineStruct.ClusterName);
                    int countOfNetworks = GetNumberOfNetworkInterfaces(deviceStruct.MachinePtr);
                    // The array is sized by the native count. A negative count would throw in the
                    // array allocation.
                    newServer.NetworkInterfaces = new NetworkInterface[countOfNetworks];
                    for (int j = 0; j < countOfNetworks; ++j)
                    {
                        NetworkInterfaceStruct networkInterfaceStruct = new NetworkInterfaceStruct();
                        GetNetworkInterfaceByIndex(deviceStruct.MachinePtr, j, ref networkInterfaceStruct);
                        NetworkInterface network = new NetworkInterface();
                        network.Id = networkInterfaceStruct.Id;
                        network.Name = MarshalString(networkInterfaceStruct.Name);
                        network.Speed = networkInterfaceStruct.SpeedBitsPerSecond;
                        // Network interfaces and disks are indexed by native id. A later item with
                        // the same id replaces the earlier entry.
                        _networkInterfaces[network.Id] = network;
                        newServer.NetworkInterfaces[j] = network;
                    }
                    // Both maps receive the new Server only after its network list is complete.
                    _servers[deviceStruct.MachinePtr] = newServer;
                    _serversById[newServer.Id] = newServer;
                }
                // Each disk joins its server's Disks list and points back to it, so disks and
                // servers link both ways.
                newServer.Disks.Add(newDisk);
                newDisk.Server = newServer;
                // Disks are stored by native id only after they are linked to their server.
                _disks[newDisk.Id] = newDisk;
            }
            OnDisksDiscovered(target, disks);
        }

        /// <summary>
        /// Called by the native library when it encounters an error from which it cannot recover
        /// </summary>
        /// <param name="errorCode">error code</param>
        /// <param name="errorTitle">brief message from collector core</param>
        /// <param name="errorBody">longer message from collector core</param>
        /// <param name="errorHandle">Handle to an ADSYSTEM_SERVER if this was an AD scan error</param>
        private void OnTargetManagerFatalErrorCallback(int errorCode,
            [MarshalAs(UnmanagedType.LPWStr)] string errorTitle, [MarshalAs(UnmanagedType.LPWStr)] string errorBody, IntPtr errorHandle)
        {
            // errorHandle is not passed on. Only the cast code and the two strings reach the
            // handler.
            this.OnTargetManagerFatalError((TargetManagerErrorType)errorCode, errorTitle, errorBody);
        }

        /// <summary>
        /// Called if we were saved in previous run and asked to do another
        /// </summary>
        /// <returns>0 to quit, 1 to just proceed</returns>
        private int OnRunFromPreviouslyInstalledConfigCallback()
        {
            // The doc comment's 0 and 1 are simply the enum values cast to int.
            var r = this.OnRunFromPreviouslyInstalledConfig();
            return (int)r;
        }

        /// <summary>
        /// Returns the quit-or-continue choice cast to int, with no other conversion.
        /// </summary>
        private int OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromListCallback()
        {
            var r = this.OnPromptToReallyQuitWhenCancelledErrantTargetInRunFromList();
            return (int)r;
        }

        /// <summary>
        /// Same cast as the list variant above.
        /// </summary>
        private int OnPromptToReallyQuitWhenCancelledErrantTargetCallback()
        {
            var r = this.OnPromptToReallyQuitWhenCancelledErrantTarget();
            return (int)r;
        }

        /// <summary>
        /// Returns the cached Target for a native handle, or builds and caches a new one. A zero
        /// handle throws. The GuestVMPerformance property is read only once, when the target is
        /// created.
        /// </summary>
        private Target FetchTarget(IntPtr targetPtr)
        {
            if (IntPtr.Zero == targetPtr)
            {
                throw new System.InvalidOperationException("targetPtr cannot be null");
            }
            Target target = null;
            if (!_targets.TryGetValue(targetPtr, out target)) {
                target = new Target();
                // The name, protocol and locality are read only on creation. OnNewDeviceCallback
                // and the connection-complete callback refresh only Name later.
                target.Name = DotNetPLog.MarshalString(GetTargetName(targetPtr));
                target.Handle = targetPtr;
                target.WasConnectionCancelledByUser = false;
                int protocol = GetTargetProtocol(targetPtr);
                target.Protocol = (TargetProtocolType)protocol;
                target.IsLocalTarget = IsTargetLocal(targetPtr) != 0;
                // Only a value that bool.TryParse accepts as true, such as "true" or "True",
                // enables guest VM capture. A missing or unparsable value means false.
                target.CaptureGuestVMPerformance = GetPropertyFromTarget(target, GuestVMPerfProperty);
                // Caching here means every later lookup of this handle returns this object,
                // including its WasConnectionCancelledByUser flag.
                _targets[targetPtr] = target;
            }
            return target;
        }

        private void OnConnectingToTargetCallback(string targetDisplayName, IntPtr targetPtr)
        {
            // There is no zero check here. FetchTarget throws InvalidOperationException for a zero
            // handle.
            Target target = FetchTarget(targetPtr);
            if(target.WasConnectionCancelledByUser)
            {
                return;
            }
            OnConnectingToTarget(target);
        }

        /// <summary>
        /// A communication error occurred during discovery
        /// </summary>
        private void OnCommunicationErrorDuringDiscoveryCallback(IntPtr targetPtr, string title, string body, int code)
        {
            if (IntPtr.Zero == targetPtr)
            {
                return;
            }
            // The zero check above keeps FetchTarget from throwing on a missing target.
            Target target = FetchTarget(targetPtr);
            if(target.WasConnectionCancelledByUser)
            {
                return;
            }
            OnCommunicationErrorDuringDiscovery(target, title, body, code);
        }

        /// <summary>
        /// Moves a Target to a new native handle and keeps the same managed object. Add comes
        /// before Remove, and it throws if the new handle is already cached.
        /// </summary>
        private void OnConnectingToTargetChangedCallback(IntPtr oldPtr, IntPtr targetPtr)
        {
            if (IntPtr.Zero == oldPtr)
            {
                throw new System.InvalidOperationException("oldPtr cannot be zero");
            }
            if (IntPtr.Zero == targetPtr)
            {
                throw new System.InvalidOperationException("targetPtr cannot be zero");
            }
            // FetchTarget creates and caches the old handle first if it is unknown, and the entry
            // is then moved to the new key.
            Target target = FetchTarget(oldPtr);
            target.Handle = targetPtr;
            _targets.Add(targetPtr, target);
            // After this, only the new handle finds the Target. The old handle would build a fresh
            // one.
            _targets.Remove(oldPtr);
        }

        private void OnConnectingToTargetCompleteCallback(IntPtr targetPtr, int isError)
        {
            Target target = FetchTarget(targetPtr);
            if(target.WasConnectionCancelledByUser)
            {
                return;
            }
            // The name is refreshed from native before the handler runs, so the handler sees the
            // current value.
            target.Name = MarshalString(GetTargetName(targetPtr));
            OnConnectingToTargetComplete(target, isError != 0);
        }

        /// <summary>
        /// The flag is set here too, so any later callbacks for this target are ignored the same
        /// way as after a user cancel.
        /// </summary>
        private void OnConnectingToTargetCancelledCallback(IntPtr targetPtr)
        {
            Target target = FetchTarget(targetPtr);
            if(target.WasConnectionCancelledByUser)
            {
                return;
            }
            target.WasConnectionCancelledByUser = true;
            OnConnectingToTargetCancelled(target);
        }
        private void OnConnectingToTargetProgressUpdateCallback(IntPtr targetPtr,
            string display, int stage, int total)
        {
            // Progress for a cancelled target is dropped like the other connecting callbacks.
            Target target = FetchTarget(targetPtr);
            if(target.WasConnectionCancelledByUser)
            {
                return;
            }
            OnConnectingToTargetProgressUpdate(target, display, stage, total);
        }

        private int OnPromptUserForPasswordCallback(string targetDisplayName, int protocol,
            string cachedUsername, int cachedPassword)
        {
            // protocol is the native int cast to TargetProtocol, and cachedPassword becomes true
            // for any nonzero value.
            var result = this.OnPromptUserForCredentials(targetDisplayName,
                (TargetProtocol)protocol, cachedUsername, cachedPassword != 0);
            return (int)result;
        }

        private int OnPromptUserForSudoPasswordCallback(string targetDisplayName, int cachedPassword)
        {
            // The enum result is cast to int for native.
            var result = OnPromptUserForSudoPassword(targetDisplayName, cachedPassword != 0);
            return (int)result;
        }

        private void OnCommunicationErrorDuringCollectorRunCallback(IntPtr targetPtr)
        {
            if (IntPtr.Zero == targetPtr)
            {
                return;
            }
            // There is no cancel check, so the handler also runs for targets the user cancelled.
            Target target = FetchTarget(targetPtr);
            OnCommunicationErrorDuringCollectorRun(target);
        }

        /// <summary>
        /// Returns 1 when the handler chooses to supply a certificate, and 0 otherwise, including
        /// for a zero target.
        /// </summary>
        private int OnEvtetoTargetRequiresClientSslCertificateCallback(IntPtr targetPtr)
        {
            if (IntPtr.Zero == targetPtr)
            {
                return 0;
            }
            Target target = FetchTarget(targetPtr);
            // The bool answer is turned into 1 or 0 for native.
            if(OnEvtetoTargetRequiresClientSslCertificate(target))
            {
                return 1;
            }
            return 0;
        }

        private void OnDuplicateTargetDuringDiscoveryCallback(IntPtr targetPtr, string title, string body)
        {
            if(IntPtr.Zero == targetPtr)
            {
                return;
            }
            // Only the zero handle is filtered. A cancelled target still reaches the handler.
            Target target = FetchTarget(targetPtr);
            OnDuplicateTargetErrorDuringDiscovery(target, title, body);
        }

        /// <summary>
        /// The handler may change Selected on the descriptors. The changes are written back to
        /// native only when the result is 1. Any other result leaves the native selection
        /// unchanged. A zero target returns 0 without prompting.
        /// </summary>
        private int OnEvtetoClusterSelectionCallback(IntPtr targetPtr, IntPtr evtetoClustersPtr)
        {
            if (IntPtr.Zero == targetPtr)
            {
                return 0;
            }
            Target target = FetchTarget(targetPtr);
            EvtetoClusterDescriptor[] list = null;
            int count = GetEvtetoClusterCount(evtetoClustersPtr);
            // A negative count is treated as a broken native list and throws.
            if(count < 0)
            {
                throw new System.InvalidOperationException("Cluster count cannot be less than zero");
            }
            list = new EvtetoClusterDescriptor[count];
            for (int i = 0; i < count;++i)
            {
                EvteToClusterDescriptorStruct clusterStruct = new EvteToClusterDescriptorStruct();
                GetEvteToClusterDescriptor(evtetoClustersPtr, i, ref clusterStruct);
                // i is passed so each descriptor carries its native index. Zero string pointers
                // become null fields.
                EvtetoClusterDescriptor clusterDescriptor = new EvtetoClusterDescriptor(
                    MarshalString(clusterStruct.DatacenterName), MarshalString(clusterStruct.ClusterName),
                    MarshalString(clusterStruct.MorValue), MarshalString(clusterStruct.MorType),
                    clusterStruct.Selected != 0,
                    i);
                list[i] = clusterDescriptor;
            }
            // Example: with three clusters and a result of 1, native receives Selected flags such
            // as 1, 0 and 1 for indexes 0, 1 and 2, exactly as the handler left them.
            int result = (int)OnEvtetoClusterSelection(target, list);
            if (1 == result)
            {
                for (int i = 0; i < count; ++i)
                {
                    SetEvteToClusterDescriptorSelection(evtetoClustersPtr,
                        i, list[i].Selected ? 1 : 0);
                }
            }
            // The raw result is returned, so native also sees the handler's answer when nothing is
            // written back.
            return result;
        }

        /// <summary>
        /// The integer reason is cast straight to NewTempFolderReason, so its numbering must match
        /// native.
        /// </summary>
        protected string OnNeedToPickNewTempFolderCallback(int reason, string title, string body)
        {
            return OnNeedToPickNewTempFolder((NewTempFolderReason)reason, title, body);
        }

        private int OnPromptUserForADPasswordCallback(string cachedUsername, int cachedPassword)
        {
            // cachedPassword becomes true for any nonzero value, and the result goes back as an
            // int.
            return (int)OnPromptUserForActiveDirectoryCredentials(cachedUsername, cachedPassword != 0);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Messages are sent to the native trace with a fixed prefix. Null messages are dropped.
        /// </summary>
        public void LogInfo(string msg)
        {
            if (null == msg)
            {
                return;
            }
            TraceInfo("[INFO ] [TargetManager] " + msg);
        }

        /// <summary>
        /// Same as LogInfo, with an ERROR prefix. Both go through the same native TraceInfo.
        /// </summary>
        public void LogError(string msg)
        {
            if (null == msg)
            {
                return;
            }
            TraceInfo("[ERROR] [TargetManager] " + msg);
        }

        /// <summary>
        /// Any nonzero native value counts as valid.
        /// </summary>
        public bool IsMetaValid()
        {
            return IsMetaInitialized() != 0;
        }

        /// <summary>
        /// The native value is in DateTime ticks and is read as UTC.
        /// </summary>
        public DateTime GetMetaClientCertExpirationDate()
        {
            return new DateTime(GetClientCertExpiration(), DateTimeKind.Utc);
        }

        public string GetMetaEndUserFirstName()
        {
            // Each meta string getter returns null when native gives a zero pointer.
            return MarshalString(GetMetaFirstName());
        }

        public string GetMetaEndUserLastName()
        {
            return MarshalString(GetMetaLastName());
        }

        public string GetMetaEndUserCompany()
        {
            return MarshalString(GetMetaCompany());
        }

        public string GetMetaFileWebServiceUrl()
        {
            return MarshalString(GetMetaWebServiceUrl());
        }

        public string GetMetaFileAppUrl()
        {
            return MarshalString(GetMetaAppUrl());
        }

        public string GetMetaRequesterFirstName()
        {
            return MarshalString(GetMetaManagedFirstName());
        }

        public string GetMetaRequesterLastName()
        {
            return MarshalString(GetMetaManagedLastName());
        }

        public string GetMetaRequesterCompany()
        {
            return MarshalString(GetMetaManagedCompany());
        }

        public string GetMetaRequesterEmail()
        {
            return MarshalString(GetMetaManagedEmail());
        }

        /// <summary>
        /// Returned as the raw native pointer, with no conversion or copy.
        /// </summary>
        public IntPtr GetMetaFileRsaKey()
        {
            return GetMetaRsaKey();
        }

        public string GetMetaFileCollectorId()
        {
            return MarshalString(GetMetaCollectorId());
        }

        /// <summary>
        /// Any nonzero native value counts as true for these meta flags.
        /// </summary>
        public bool GetMetaFileIsDemoCollector()
        {
            return 0 != IsDemoCollector();
        }

        public bool GetMetaFileIsOemRestricted()
        {
            return 0 != IsOemRestrictedInternal();
        }

        public bool GetMetaFileIsUnregisteredUser()
        {
            return 0 != IsUnregisteredUserInternal();
        }

        public bool IsLogoInMetaFile()
        {
            return 0 != IsLogo();
        }

        /// <summary>
        /// Returns null when the length is zero or negative, or when the pointer is zero. Otherwise
        /// exactly len bytes are copied out of native memory.
        /// </summary>
        public byte[] GetMetaLogoImage()
        {
            int len = GetLogoLength();
            if (len <= 0)
            {
                return null;
            }
            // Example: a length of 2048 allocates and copies exactly 2048 bytes. The array is
            // allocated before the pointer is checked, and a zero pointer still returns null.
            byte[] retval = new byte[len];
            IntPtr ptr = GetLogoPtr();
            if (IntPtr.Zero == ptr)
            {
                return null;
            }
            System.Runtime.InteropServices.Marshal.Copy(ptr, retval, 0, len);
            return retval;
        }

        /// <summary>
        /// A negative count gives an empty array, never null.
        /// </summary>
        public string[] GetMetaDefaultAssetTypes()
        {
            int count = GetCountOfDefaultAssetTypes();
            if (count < 0)
            {
                return new string[0];
            }
            string[] defaults = new string[count];
            for (int i = 0; i < count; ++i)
            {
                // A count of 0 gives an empty array. Zero entry pointers become null strings.
                defaults[i] = MarshalString(GetDefaultAssetType(i));
            }
            return defaults;
        }

        /// <summary>
        /// Looks up the parsed meta configuration and not the native toggle call. A null or empty
        /// name, or a missing configuration, gives false.
        /// </summary>
        public bool IsFeatureToggleEnabled(string featureToggleName)
        {
            if(string.IsNullOrEmpty(featureToggleName))
            {
                return false;
            }
            // Membership is decided by EnabledFeatures.Contains, so case handling follows that
            // collection.
            return MetaConfiguration?.EnabledFeatures.Contains(featureToggleName) ?? false;
        }

        /// <summary>
        /// The configuration is cached once it has been built. The native meta XML is used first.
        /// Only if it is missing is the /metafile= argument tried. A null result is not cached, so
        /// the lookup runs again on the next access.
        /// </summary>
        public GartaTro.Collector.Next.Interfaces.IMetaConfiguration MetaConfiguration
        {
            get
            {
                if(null != _metaConfiguration)
                {
                    return _metaConfiguration;
                }
                IntPtr ptr = GetMetaXMLInternal();
                if (IntPtr.Zero != ptr)
                {
                    return _metaConfiguration = new GartaTro.Collector.Next.Common.MetaConfiguration(MarshalString(ptr));
                }
                string cwd = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly()?.Location ?? 
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
                var args = System.Environment.GetCommandLineArgs();
                // The argument is split only at the first '=', so a path that contains '=' stays
                // whole. For example, "/metafile=C:\a=b.xml" gives "C:\a=b.xml". A bare
                // "/metafile=" gives one part and yields null.
                var arg = args.FirstOrDefault(p => p.StartsWith("/metafile=", System.StringComparison.InvariantCultureIgnoreCase))?.Split(new char[] { '=' }, 2,
                    System.StringSplitOptions.RemoveEmptyEntries);
                // Example: an argument "/metafile=D:\meta.xml" with that file present builds the
                // configuration from its text. If the file is missing, the field is set to null,
                // so the next access tries again.
                return _metaConfiguration = (null==arg || 2!=arg.Length || !System.IO.File.Exists(arg[1]))
                    ? null
                    : new GartaTro.Collector.Next.Common.MetaConfiguration( System.IO.File.ReadAllText(arg[1]));
            }
        }

        /// <summary>
        /// Zero handles are skipped. Every target returned is also cached through FetchTarget.
        /// </summary>
        public List<Target> GetTargets()
        {
            int count = GetNumberOfTargets();
            // The capacity is the native count. Zero handles make the returned list shorter than
            // that count.
            List<Target> targets = new List<Target>(count);
            for (int i = 0; i < count; ++i)
            {
                IntPtr ptr = GetTargetAt(i);
                if (IntPtr.Zero == ptr)
                {
                    continue;
                }
                // A new handle is cached here, so calling GetTargets fills _targets as a side
                // effect.
                Target target = FetchTarget(ptr);
                if (null != target)
                {
                    targets.Add(target);
                }
            }
            return targets;
        }

        /// <summary>
        /// Only servers with guest VM capture enabled are counted. The sum is capped at 50,000, so
        /// 60,000 VMs is reported as 50,000.
        /// </summary>
        public Int64 GetCountVMsUnderPerformanceCollection()
        {
            Int64 retval = 0;
            if (null != _servers)
            {
                foreach (KeyValuePair<IntPtr, Server> kv in _servers)
                {
                    Server server = kv.Value;
                    if (server.IsGuestVMPerfEnabled)
                    {
                        // Example: servers with 100 and 300 guest VMs, where only the first has
                        // capture enabled, give 100.
                        retval += server.GuestVMCount;
                    }
                }
            }
            const int MAX_BEFORE_ERROR = 50000;
            if (retval > MAX_BEFORE_ERROR) // this is over limit of VMs that can be considered per collector.
            {
                return MAX_BEFORE_ERROR;
            }
            return retval;
        }

        /// <summary>
        /// Counts guest VMs on every known server, with no cap.
        /// </summary>
        public Int64 GetTotalVMCount()
        {
            // Example: servers with 100 and 300 guest VMs give 400, whatever their capture flag.
            Int64 retval = 0;
            if (null == _servers)
            {
                return retval;
            }
            foreach(KeyValuePair<IntPtr, Server> kv in _servers)
            {
                Server server = kv.Value;
                retval += server.GuestVMCount;
            }
            return retval;
        }

        /// <summary>
        /// Counts targets whose IsLocalTarget is false, caching each one through FetchTarget like
        /// GetTargets. Example: two remote targets and one local give 2.
        /// </summary>
        public int GetRemoteTargetCount()
        {
            int count = GetNumberOfTargets();
            int retval = 0;
            for (int i = 0; i < count; ++i)
            {
                IntPtr ptr = GetTargetAt(i);
                if (IntPtr.Zero == ptr)
                {
                    continue;
                }
                Target target = FetchTarget(ptr);
                if (null != target &&
                    !target.IsLocalTarget)
                {
                    ++retval;
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns only 0 or 1. It stops at the first local target, however many there are.
        /// </summary>
        public int GetLocalTargetCount()
        {
            int count = GetNumberOfTargets();
            for (int i = 0; i < count; ++i)
            {
                IntPtr ptr = GetTargetAt(i);
                if (IntPtr.Zero == ptr)
                {
                    continue;
                }
                // IsLocalTarget is fixed when the Target is first cached, so this reads that
                // stored value.
                Target target = FetchTarget(ptr);
                if(null != target &&
                    target.IsLocalTarget)
                {
                    return 1;
                }
            }
            return 0;
        }
        #endregion
    }
}
