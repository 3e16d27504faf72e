/*
 * Defines the bit flags for the engine's run options, plus plain enums for target manager errors,
 * remote target options, temp folder reasons, certificate loading results and message box answers.
 * CommandLineOptions is a [Flags] enum in which each option owns one bit, so options combine with
 * | and are tested with & or HasFlag. Its friendlier names are aliases that share a bit with a
 * VALDAFEN_ member. The three message box enums share numbers, so an answer cast from one to
 * another keeps its meaning.
 */
using System;

namespace DotNetPLog
{
    [Flags]
    public enum CommandLineOptions
    {
        /// <summary>
        /// NONE is zero, so HasFlag(NONE) is true for any value; to test for no options, compare
        /// with NONE.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// THREEPAR and ISILON take the two lowest bits; the other options fill from 0x000400 up to
        /// 0x40000000, leaving 0x000004 to 0x000200 to the screen-only options at the end.
        /// </summary>
        VALDAFEN_WIN_THREEPAR_PERFORMANCE = 0x000002,
        VALDAFEN_WIN_ISILON_PERFORMANCE = 0x000001,
        VALDAFEN_WIN_EXTENDED_SESSIONS = 0x40000000,
        VALDAFEN_WIN_USE_PDH = 0x20000000,
        VALDAFEN_WIN_USE_WMI = 0x10000000,
        VALDAFEN_WIN_NO_AUTOMATIC_RETRY = 0x08000000,
        VALDAFEN_WIN_SOAP_TRACE = 0x04000000,
        VALDAFEN_WIN_POLL_TRACE = 0x02000000,
        VALDAFEN_IGNORE_MAX_DEVICE = 0x01000000,
        VALDAFEN_WIN_ACCEPT_EULA = 0x800000,
        VALDAFEN_WIN_IGNORE_DUPLICATES = 0x400000,
        VALDAFEN_WIN_TARGET_LIST_FILE = 0x200000,
        VALDAFEN_WIN_NO_WEB_SERVICE = 0x100000,
        VALDAFEN_WIN_SMOKE_TEST = 0x080000,
        VALDAFEN_WIN_LOG_MESSAGES = 0x040000,
        VALDAFEN_WIN_EXTERNAL_META_FILE = 0x020000,
        VALDAFEN_WIN_INCLUDE_APPS = 0x010000,
        VALDAFEN_WIN_NO_RAW = 0x008000,
        VALDAFEN_WIN_UNCOMPRESSED = 0x004000,
        VALDAFEN_WIN_RETRY_FAILED = 0x002000,
        VALDAFEN_WIN_READ_CONFIG_FROM_STDIN = 0x001000,
        VALDAFEN_WIN_ANONYMIZE = 0x000800,
        VALDAFEN_WIN_UNITY_PRE_4_2 = 0x000400,
        /// <summary>
        /// The names the command line and the screens use for the options above.
        /// </summary>
        None = NONE,
        /// <summary>
        /// Aliases add no bits: AnonymizeOption | NoRawOption is 0x000800 | 0x008000 = 0x008800,
        /// the same value as VALDAFEN_WIN_ANONYMIZE | VALDAFEN_WIN_NO_RAW.
        /// </summary>
        AnonymizeOption = VALDAFEN_WIN_ANONYMIZE,
        ConfigOption = VALDAFEN_WIN_READ_CONFIG_FROM_STDIN,
        /// <summary>
        /// ConfigOption and RunFromSavedConfigFile are the same bit, so setting either sets both
        /// and a value cannot tell which one was meant.
        /// </summary>
        RunFromSavedConfigFile = VALDAFEN_WIN_READ_CONFIG_FROM_STDIN,
        ExtendedSessionOption = VALDAFEN_WIN_EXTENDED_SESSIONS,
        IgnoreDuplicatesOption = VALDAFEN_WIN_IGNORE_DUPLICATES,
        IsilonPerformance = VALDAFEN_WIN_ISILON_PERFORMANCE,
        LogWebServiceOption = VALDAFEN_WIN_LOG_MESSAGES,
        MetaFileOption = VALDAFEN_WIN_EXTERNAL_META_FILE,
        NoRawOption = VALDAFEN_WIN_NO_RAW,
        NoWebServiceOption = VALDAFEN_WIN_NO_WEB_SERVICE,
        PdhOption = VALDAFEN_WIN_USE_PDH,
        SmokeTestOption = VALDAFEN_WIN_SMOKE_TEST,
        SoapTraceOption = VALDAFEN_WIN_SOAP_TRACE,
        WmiTargetsOption = VALDAFEN_WIN_TARGET_LIST_FILE,
        /// <summary>
        /// WmiTargetsOption and SshTargetsOption both equal VALDAFEN_WIN_TARGET_LIST_FILE, so the
        /// flag alone does not say which protocol the target list holds.
        /// </summary>
        SshTargetsOption = VALDAFEN_WIN_TARGET_LIST_FILE,
        ThreeParOption = VALDAFEN_WIN_THREEPAR_PERFORMANCE,
        UncompressedOption = VALDAFEN_WIN_UNCOMPRESSED,
        UnityPre42Option = VALDAFEN_WIN_UNITY_PRE_4_2,
        /// <summary>
        /// Options the screens set that have no VALDAFEN_ bit.
        /// </summary>
        DisableHandlerLogging = 0x000004,
        UseResultsFile = 0x000008,
        UseExeFolder = 0x000010,
        UseAppDataFolder = 0x000020,
        SyvoVelNoSslVerification = 0x000040
    }

    public enum TargetManagerErrorType
    {
        /// <summary>
        /// Numbering starts at 1, so zero, the default value, names no error.
        /// </summary>
        VALDAFEN_ERROR_INVALID_TARGET_LIST_FILE_FORMAT = 1,
        VALDAFEN_ERROR_TARGET_LIST_DOES_NOT_CONTAIN_ANY_TARGETS,
        VALDAFEN_ERROR_TARGET_LIST_HAS_NO_VALID_TARGETS,
        VALDAFEN_ERROR_INVALID_CONFIGURATION_XML_FILE,
        VALDAFEN_ERROR_FAILED_TO_OPEN_PLOG
    }

    public enum RemoteTargetOptions
    {
        NO_FLAGS = 0,
        /// <summary>
        /// The enum has no [Flags] attribute, yet its values are single bits, so
        /// USE_LEGACY_SSH_ALGORITHMS | WriteGlov gives 0x03, a value with no member name.
        /// </summary>
        USE_LEGACY_SSH_ALGORITHMS = 0x01,
        None = NO_FLAGS,
        REMOTE_OPTION_NONE = NO_FLAGS,
        WriteGlov = 0x02
    }

    public enum NewTempFolderReason
    {
        VALDAFEN_TEMP_UNABLE_TO_CREATE_TEMP_FILE = 1,
        VALDAFEN_TEMP_NOT_ENOUGH_TEMP_SPACE
    }

    public enum TargetManagerEvtetoSetCertFromFilenamesResult
    {
        /// <summary>
        /// Only VALDAFEN_EVTETO_SSL_SUCCESS means success, and zero is a failure, so a default value
        /// reads as failed.
        /// </summary>
        VALDAFEN_EVTETO_SSL_FAILED = 0,
        VALDAFEN_EVTETO_SSL_FAILED_TO_PARSE = 1,
        VALDAFEN_EVTETO_SSL_FAILED_NEED_PUBLIC = 2,
        VALDAFEN_EVTETO_SSL_FAILED_NEED_PRIVATE = 3,
        VALDAFEN_EVTETO_SSL_SUCCESS = 4,
    }

    public enum MessageBoxPromptResult
    {
        NONE = 0,
        OK = 1,
        NO = 2,
        CANCEL = 3,
        /// <summary>
        /// Failure is an alias of NO (2), so a result compared with Failure also matches NO.
        /// </summary>
        Failure = NO
    }

    public enum MessageBoxPromptResultOkCancel
    {
        NONE = 0,
        /// <summary>
        /// OK and CANCEL keep the numbers 1 and 3 from MessageBoxPromptResult, so casting between
        /// the two enums keeps both answers; 2 has no name here.
        /// </summary>
        OK = 1,
        CANCEL = 3,
        Ok = OK,
        Cancel = CANCEL
    }

    public enum MessageBoxPromptResultQuitContinue
    {
        NONE = 0,
        /// <summary>
        /// CONTINUE takes OK's 1 and QUIT takes CANCEL's 3, so an OK or CANCEL answer cast to this
        /// enum reads as Continue or Quit.
        /// </summary>
        CONTINUE = 1,
        QUIT = 3,
        Continue = CONTINUE,
        Quit = QUIT
    }
}
