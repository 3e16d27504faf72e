/*
 * Persists objects as JSON text files in a per-user folder under local application data, with each
 * context as a subdirectory and each id as a file name inside it. SetData replaces or deletes a
 * file, GetData reads and deserializes it, and GetDataNames and GetContexts list what is stored.
 * Blank contexts and ids both map to the underscore name, so reads and writes with blank keys
 * reach the same file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.DataStorage
{
    public class FilesystemDataStore : DataStoreBase
    {
        private const string DefaultContextName = "_";
        private const string DefaultIdName = "_";
        public FilesystemDataStore(ICollectorSessionInformation session) : base(session)
        {
            StorageDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"GartaTro/DataStore/{WindowsIdentity.GetCurrent().Name.Split('\\').Last()}");
            Directory.CreateDirectory(StorageDirectory);
            Trace.Debug($"FilesystemDataStore initialized - DataStore in {new DirectoryInfo(StorageDirectory).FullName}");
        }

        public string StorageDirectory { get; }

        public override Task SetData<T>(string context, string id, T data)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;

            if (string.IsNullOrWhiteSpace(id))
                id = DefaultIdName;

            var contextDirectory = Path.Combine(StorageDirectory, context);
            Directory.CreateDirectory(contextDirectory);

            // The old file is deleted before the null check, so passing null data removes the
            // stored item.
            if (File.Exists(Path.Combine(contextDirectory, id)))
                File.Delete(Path.Combine(contextDirectory, id));

            if (data == null)
                return Task.CompletedTask;

            return Task.Run(() => File.WriteAllText(Path.Combine(contextDirectory, id), JsonConvert.SerializeObject(data)));
        }

        public override async Task<T> GetData<T>(string context, string id)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(context))
                    context = DefaultContextName;

                if (string.IsNullOrWhiteSpace(id))
                    id = DefaultIdName;

                var dataFile = Path.Combine(StorageDirectory, context, id);

                // A missing file yields default(T), and any read or parse error is caught below
                // and also returns default, so callers cannot tell absence from failure.
                return File.Exists(dataFile) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(dataFile)) : default;
            }
            catch (Exception ex)
            {
                Trace.Warn($"Unable to retrieve Object [{id}] form context [{context}]", ex);
                return default;
            }
        }

        public override Task<IEnumerable<string>> GetDataNames(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;

            var directory = Path.Combine(StorageDirectory, context);
            // Returns bare file names, which are the ids SetData wrote; a missing context
            // directory gives an empty sequence.
            return Task.FromResult((Directory.Exists(directory) ? Directory.EnumerateFiles(directory)?.Select(Path.GetFileName) : null) ?? Array.Empty<string>());
        }

        public override Task<IEnumerable<string>> GetContexts()
        {
            // Returns the bare context names, as the other stores do.
            return Task.Run(() => Directory.EnumerateDirectories(StorageDirectory).Select(Path.GetFileName));
        }
    }
}
