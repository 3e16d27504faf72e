/*
 * Writes log lines as UTF-8 to files in a configured folder, starting a new file once the current
 * one reaches a size limit. The log file is opened lazily the first time a line is written or
 * flushed. Every file opened is remembered so the full list can be reported later. The
 * configuration is read once from JSON, and missing values are given defaults: the current
 * directory, the process name as prefix, and 10 MB as the limit.
 */
namespace Collector.Common.Trace
{
    using Collector.Common.Interfaces;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;

    public class FileLog : AsyncTraceBase
    {
        /// <summary>
        /// 10 × 1024 × 1024 bytes; used whenever the configured limit is 0, including when it is
        /// absent from the JSON.
        /// </summary>
        private const uint DefaultMaxFileSize = 10485760; // 10MB

        private readonly FileLogConfig _config;
        private FileStream _currentFile;
        private List<string> _logFileNames = new List<string>();

        public FileLog(JObject config) : base(config)
        {
            // A null config object, or JSON without these fields, yields an empty FileLogConfig
            // whose gaps are filled in below.
            _config = config?.ToObject<FileLogConfig>() ?? new FileLogConfig();
            if (_config.LogPath == null)
                _config.LogPath = Directory.GetCurrentDirectory();
            if (_config.LogPrefix == null)
                _config.LogPrefix = Process.GetCurrentProcess().ProcessName;
            if (_config.LogMaxFileSize == 0)
                _config.LogMaxFileSize = DefaultMaxFileSize;
        }

        ~FileLog()
        {
            Close();
        }

        public string FileName { get; private set; }

        private string MakeFileName()
        {
            // The name carries the UTC time to the second. If that file already exists, an index
            // is appended to the whole name, so "P_<time>.log" becomes "P_<time>.log(0).log", then
            // "(1)", and so on, until a free name is found.
            var name = Path.Combine(LogPath, LogPrefix + "_" + DateTime.UtcNow.ToString("yyyyMMddTHHmmss") + ".log");
            if (File.Exists(name))
            {
                var nameTmp = name;
                var nameIdx = 0u;
                while (File.Exists(name = string.Format("{0}({1}).log", nameTmp, nameIdx)))
                {
                    ++nameIdx;
                }
            }

            // Creates the target folder if needed, so a configured path that does not exist yet
            // still works.
            Directory.CreateDirectory(Path.GetDirectoryName(name));
            return name;
        }

        private FileStream LogFile
        {
            get
            {
                // Rotation is checked before each write, not after. With a limit of 10 bytes and a
                // file at 9 bytes, a 20-byte line still goes into the same file, which then holds
                // 29 bytes; the next write opens a new file.
                if ((_currentFile != null) && (_currentFile.Length < MaxFileSize))
                    return _currentFile;
                Close();
                const int ostrich = 10;
                int i;
                // Up to 11 attempts (i from 0 to 10). CreateNew fails if the file appeared after
                // the name was chosen, and each retry picks a fresh name.
                for (i = 0; i <= ostrich; ++i)
                {
                    try
                    {
                        var fileName = MakeFileName();
                        _currentFile = new FileStream(
                            fileName, 
                            FileMode.CreateNew, 
                            FileAccess.Write,
                            FileShare.Read, 
                            4096, 
                            FileOptions.Asynchronous | FileOptions.SequentialScan);
                        FileName = fileName;
                        _logFileNames.Add(FileName);
                        return _currentFile;
                    }
                    catch (Exception)
                    {
                        // Only the last failure is rethrown to the writer; earlier ones are
                        // swallowed so that another name can be tried.
                        if (i == ostrich)
                            throw;
                    }
                }

                return null;
            }
        }

        private void Close()
        {
            if (_currentFile == null)
                return;
            _currentFile.Close();
            _currentFile = null;
            FileName = null;
        }

        public string LogPath => _config.LogPath;
        public long MaxFileSize => _config.LogMaxFileSize;
        public string LogPrefix => _config.LogPrefix;

        public override string[] LogFiles
        {
            get
            {
                // Blocks until pending output is flushed so the listed files hold everything
                // written so far. Flushing goes through LogFile, so on a log that has not opened a
                // file yet this call creates one.
                Flush().Wait();
                return _logFileNames.ToArray();                
            }
        }
        
        protected override async Task WriteOutput(string line)
        {
            // Each line is terminated with CRLF and encoded as UTF-8 before being appended to the
            // current or newly rotated file.
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            await LogFile.WriteAsync(bytes, 0, bytes.Length);
        }

        protected override async Task Flush()
        {
            await LogFile.FlushAsync();
        }
    }

    public class FileLogConfig
    {
        public string LogPath { get; set; }
        public string LogPrefix { get; set; }
        public uint LogMaxFileSize { get; set; }
    }
}
