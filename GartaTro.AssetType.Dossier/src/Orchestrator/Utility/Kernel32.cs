// P/Invoke declarations of the kernel32 calls, flags and structures that the file-system walk uses.
// Windows only; elsewhere the first call throws.
using System;
using System.Runtime.InteropServices;

namespace GartaTro.AssetType.Dossier.Orchestrator.Utility
{
    public static class Kernel32
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        public const uint ERROR_ACCESS_DENIED = 5;

        [Flags]
        public enum FileAccess : uint
        {
            Zero = 0,
            GenericRead = 0x80000000
        }

        [Flags]
        public enum FileShare : uint
        {
            None = 0,
            Read = 0x1,
            Write = 0x2,
            Delete = 0x4
        }

        public enum FileMode : uint
        {
            OpenExisting = 3
        }

        /// <summary>
        /// File attributes (as listed by FindFirstFile) and the CreateFile flags that share this field.
        /// </summary>
        [Flags]
        public enum FileAttributes : uint
        {
            System = 0x4,
            Directory = 0x10,
            Normal = 0x80,
            Compressed = 0x800,
            Encrypted = 0x4000,
            RecallOnOpen = 0x40000,
            OpenNoRecall = 0x100000,
            RecallOnDataAccess = 0x400000,
            BackupSemantics = 0x02000000,
            SequentialScan = 0x08000000
        }

        public enum FILE_INFO_BY_HANDLE_CLASS
        {
            FileIdInfo = 18
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FILETIME
        {
            public uint DateTimeLow;
            public uint DateTimeHigh;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATA
        {
            public FileAttributes dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BY_HANDLE_FILE_INFORMATION
        {
            public uint FileAttributes;
            public FILETIME CreationTime;
            public FILETIME LastAccessTime;
            public FILETIME LastWriteTime;
            public uint VolumeSerialNumber;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint NumberOfLinks;
            public uint FileIndexHigh;
            public uint FileIndexLow;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateFileW(string lpFileName, FileAccess dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes,
            FileMode dwCreationDisposition, FileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "FindFirstFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", EntryPoint = "FindNextFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FindClose(IntPtr hFindFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetFileInformationByHandle(IntPtr hFile, ref BY_HANDLE_FILE_INFORMATION lpFileInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetFileInformationByHandleEx(IntPtr hFile, FILE_INFO_BY_HANDLE_CLASS infoClass, IntPtr lpFileInformation, uint dwBufferSize);

        /// <summary>
        /// The error code the last call above set (read through the runtime, which keeps it per call).
        /// </summary>
        public static uint GetLastError()
        {
            return (uint)Marshal.GetLastWin32Error();
        }
    }
}
