// Reads a file opened with backup semantics, so files the account may back up can be sampled
// whatever their ACLs. Windows only (kernel32).
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace GartaTro.AssetType.Dossier.Orchestrator.Utility
{
    public class BackupFileReader : IDisposable
    {
        private readonly FileStream _stream;

        public BackupFileReader(string filename)
        {
            if (filename == null)
            {
                throw new ArgumentNullException(nameof(filename));
            }

            IntPtr handle = Kernel32.CreateFileW(filename, Kernel32.FileAccess.GenericRead,
                Kernel32.FileShare.Read | Kernel32.FileShare.Write | Kernel32.FileShare.Delete, IntPtr.Zero, Kernel32.FileMode.OpenExisting,
                Kernel32.FileAttributes.BackupSemantics | Kernel32.FileAttributes.SequentialScan, IntPtr.Zero);
            if (handle == Kernel32.INVALID_HANDLE_VALUE)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Cannot open {filename} for backup read");
            }

            _stream = new FileStream(new SafeFileHandle(handle, true), FileAccess.Read, 1);
        }

        /// <summary>
        /// Reads up to count bytes into buffer at offset; 0 at the end of the file.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        /// <summary>
        /// The size of the file's data found by seeking to its end (the read position goes back to the start).
        /// </summary>
        public long GetFileSizeBySeek()
        {
            long size = _stream.Seek(0, SeekOrigin.End);
            _stream.Seek(0, SeekOrigin.Begin);
            return size;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
