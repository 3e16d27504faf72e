using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace GartaTro.Collector.Common.Trace
{
    public class FileLog : AsyncTraceBase
    {
        /// <summary>
        /// The default maximum file size is 10 MiB, used when the config leaves LogMaxFileSize at
        /// 0.
        /// </summary>
        private const uint DefaultMaxFileSize = 10 * 1024 * 1024;
        private readonly FileLogConfig _config;

        public FileLog(JObject config) : base(config)
        {
            // Missing config values fall back to the working directory, the process name and the
            // default file size.
            _config = config?.ToObject<FileLogConfig>() ?? new FileLogConfig();
            _config.LogPath ??= Directory.GetCurrentDirectory();
            _config.LogPrefix ??= Process.GetCurrentProcess().ProcessName;
            if (_config.LogMaxFileSize == 0)
                _config.LogMaxFileSize = DefaultMaxFileSize;
        }

        ~FileLog()
        {
            Close();
        }

        public string FileName { get; private set; }

        private List<string> _logFileNames = new List<string>();
        private string MakeFileName()
        {
            // See if file already exists, adjust the filename slightly if it does
            string result = Path.Combine(LogPath, $"{LogPrefix}_{DateTime.UtcNow:yyyyMMddTHHmmss}.log");
            if (File.Exists(result))
            {
                string prefix = result;
                uint extra = 0;
                // On a name clash, "(n).log" is appended after the full original name, e.g.
                // "x_20240101T000000.log(0).log".
                while (File.Exists(result = String.Format("{0}({1}).log", prefix, extra)))
                    extra++;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(result));
            return result;
        }

        private FileStream _currentFile;

        // Log file created on-demand, which automatically rotates the log if nessasary
        private FileStream LogFile
        {
            get
            {
                // Files rotate only once they have reached the size limit, so one file can grow
                // past it by the last entry written.
                if (_currentFile == null || _currentFile.Length >= MaxFileSize)
                {
                    // The full file is closed (and so flushed) before the next one is started.
                    Close();
                    // File is full, create a new one (up to 10 retries)
                    for (int retry = 0; retry <= 10; retry++)
                    {
                        try
                        {
                            string name = MakeFileName();
                            // CreateNew makes creation fail if another writer has just taken the
                            // name, which triggers the next retry.
                            var nf = new FileStream(name, FileMode.CreateNew, FileAccess.Write, FileShare.Read,
                                4096, FileOptions.Asynchronous | FileOptions.SequentialScan);
                            // file successfuly created at this point
                            FileName = name;
                            _logFileNames.Add(FileName);
                            _currentFile = nf;
                            return nf;
                        }
                        catch (Exception) when (retry != 10)
                        {
                            // ignored
                        }
                    }
                }
                return _currentFile;
            }
        }

        /// <summary>
        /// Close currently open log file
        /// </summary>
        private void Close()
        {
            if (_currentFile == null)
                return;

            _currentFile.Close();
            _currentFile = null;
            FileName = null;
        }

        /// <summary>
        /// Directory (full path) where the log files are kept.
        /// </summary>
        public string LogPath => _config.LogPath;
        /// <summary>
        /// Max file size the log file can reach before splitting it into another separate file in the
        /// same directory (in bytes).
        /// </summary>
        public long MaxFileSize => _config.LogMaxFileSize;
        /// <summary>
        /// Prefix used to create log file names.
        /// </summary>
        public string LogPrefix => _config.LogPrefix;

        public override string[] LogFiles
        {
            get
            {
                // Pending writes are flushed before the names are returned, so the listed files
                // are complete up to this point.
                Flush().Wait();
                return _logFileNames.ToArray();
            }
        }

        protected override async Task WriteOutput(LogEntry entry)
        {
            var bytes = Encoding.UTF8.GetBytes(entry.Line + "\r\n");
            await LogFile.WriteAsync(bytes, 0, bytes.Length);
        }

        protected override async Task Flush()
        {
            // This reads LogFile, so flushing can open a new file if none is open yet.
            await LogFile.FlushAsync();
        }

    }

    public class FileLogConfig
    {
        public string LogPath { get; set; }         // folder to store in
        public string LogPrefix { get; set; }       // filename start string
        /// <summary>
        /// A value of 0 means use the default size.
        /// </summary>
        public uint LogMaxFileSize { get; set; }   // max file size before rolling over to new file
    }

}
