/*
 * Saves data-store records as JSON files under the user's local application data folder, with one
 * subdirectory per context and one file per id. A blank context or id maps to "_" wherever it is
 * taken. Writing null deletes a record, reading a missing or unreadable record gives default(T),
 * and listing a context returns its file names.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.Collector.Next.DataStorage
{
    public class FilesystemDataStore : DataStoreBase
    {
        private const string DefaultContextName = "_";
        private const string DefaultIdName = "_";
        public FilesystemDataStore(ICollectorSessionInformation session) : base(session)
        {
            var homeLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Keeps only the part after the last backslash of the Windows account name, so
            // "DOMAIN\svc" becomes "svc" and each account gets its own folder.
            var userName = System.Security.Principal.WindowsIdentity.GetCurrent().Name.Split('\\').Last();
            StorageDirectory = Path.Combine(homeLocation, $"GartaTro/DataStore/{userName}");
            Directory.CreateDirectory(StorageDirectory);
            Trace.Debug($"FilesystemDataStore initialized - DataStore in {new DirectoryInfo(StorageDirectory).FullName}");
        }

        public string StorageDirectory { get; }

        public override Task SetData<T>(string context, string id, T data)
        {
            if (string.IsNullOrWhiteSpace(context)) context = DefaultContextName;

            if (string.IsNullOrWhiteSpace(id)) id = DefaultIdName;

            var dirPath = Path.Combine(StorageDirectory, context);
            // The context folder is created even when data is null, so that context then shows up
            // in GetContexts.
            Directory.CreateDirectory(dirPath);

            var filePath = Path.Combine(dirPath, id);
            // The old file is deleted before anything is written, so null data acts as a delete,
            // and a failed write leaves no record.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            if (data == null)
            {
                return Task.CompletedTask;
            }

            // Serialization and the file write both run on the thread pool inside the returned
            // task.
            return Task.Run(() => File.WriteAllText(Path.Combine(dirPath, id), JsonConvert.SerializeObject(data)));
        }

        public override Task<T> GetData<T>(string context, string id)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(context)) context = DefaultContextName;

                if (string.IsNullOrWhiteSpace(id)) id = DefaultIdName;

                var filePath = Path.Combine(StorageDirectory, context, id);
                // Deserialization errors go to the catch below, the same as I/O errors.
                return Task.FromResult(File.Exists(filePath) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath)) : default(T));
            }
            catch (Exception e)
            {
                // Failures are logged as a warning and returned as default(T), so callers see the
                // same result for a bad file as for a missing one.
                Trace.Warn($"Unable to retrieve Object [{id}] form context [{context}]", e);
                return Task.FromResult(default(T));
            }
        }

        public override Task<System.Collections.Generic.IEnumerable<string>> GetDataNames(string context)
        {
            // As in SetData and GetData, a blank context is mapped to "_" here.
            if (string.IsNullOrWhiteSpace(context)) context = DefaultContextName;
            var dirPath = Path.Combine(StorageDirectory, context);
            if (Directory.Exists(dirPath))
            {
                // Returns bare file names, which are the ids given to SetData.
                return Task.FromResult(Directory.EnumerateFiles(dirPath)?.Select(Path.GetFileName) ?? Array.Empty<string>());
            }
            return Task.FromResult((System.Collections.Generic.IEnumerable<string>)Array.Empty<string>());
        }

        public override Task<System.Collections.Generic.IEnumerable<string>> GetContexts()
        {
            // Unlike GetDataNames, this returns full directory paths rather than bare context
            // names.
            return Task.Run(() => Directory.EnumerateDirectories(StorageDirectory));
        }
    }
}
