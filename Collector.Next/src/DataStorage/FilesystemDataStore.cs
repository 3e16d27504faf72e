/*
 * Persists values as JSON files under a per-user directory, with one subdirectory per context and
 * one file per id. Blank contexts and ids map to "_", and writing null deletes the file. Reads
 * return default(T) when the file is missing or cannot be read.
 */
using Newtonsoft.Json;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Linq;
using Collector.Next.Interfaces;

namespace Collector.Next.DataStorage
{
    public class FilesystemDataStore : DataStoreBase
    {
        private const string DefaultContextName = "_";
        private const string DefaultIdName = "_";

        public string StorageDirectory { get; }

        public FilesystemDataStore(ICollectorSessionInformation session) : base(session)
        {
            // Uses only the part of the Windows account name after the last backslash, so
            // "DOMAIN\someone" gives "./DataStore/someone", relative to the working directory.
            StorageDirectory = "./DataStore/" + WindowsIdentity.GetCurrent().Name.Split('\\').Last();
            Directory.CreateDirectory(StorageDirectory);
            Trace.Debug($"FilesystemDataStore initialized - DataStore in {new DirectoryInfo(StorageDirectory).FullName}");
        }

        public override Task SetData<T>(string context, string id, T data)
        {
            if (string.IsNullOrWhiteSpace(context))
            {
                context = DefaultContextName;
            }

            if (string.IsNullOrWhiteSpace(id))
            {
                id = DefaultIdName;
            }

            var contextDir = Path.Combine(StorageDirectory, context);
            Directory.CreateDirectory(contextDir);
            // The old file is removed before the null check, so SetData with null data deletes the
            // entry; directory creation and deletion run synchronously, and only the write goes to
            // the thread pool.
            if (File.Exists(Path.Combine(contextDir, id)))
            {
                File.Delete(Path.Combine(contextDir, id));
            }

            if (data == null)
            {
                return Task.CompletedTask;
            }


            return Task.Run(() => { 
                // Example: SetData(null, "count", 5) writes the text 5 to
                // StorageDirectory/_/count.
                File.WriteAllText(Path.Combine(contextDir, id), JsonConvert.SerializeObject(data));
            });

        }

        public override Task<T> GetData<T>(string context, string id)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(context))
                {
                    context = DefaultContextName;
                }

                if (string.IsNullOrWhiteSpace(id))
                {
                    id = DefaultIdName;
                }

                var itemPath = Path.Combine(StorageDirectory, context, id);
                // A missing file yields default(T) without logging; a JSON failure falls into the
                // catch below.
                var res = File.Exists(itemPath) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(itemPath)) : default(T);
                return Task.FromResult(res);
            }
            catch (System.Exception exception)
            {
                // Any exception, including a malformed or mismatched file, is logged as a warning
                // and returned as default(T), so callers cannot tell it from a missing entry.
                Trace.Warn($"Unable to retrieve Object [{id}] form context [{context}]", exception);
                return Task.FromResult(default(T));
            }
        }

        public override Task<System.Collections.Generic.IEnumerable<string>> GetDataNames(string context)
        {
            var contextDir = Path.Combine(StorageDirectory, context);
            // Unlike in SetData and GetData, the context is used as given and is not mapped to
            // "_".
            if (Directory.Exists(contextDir))
            {
                return Task.FromResult(Directory.EnumerateFiles(contextDir).Select(Path.GetFileName) ?? System.Array.Empty<string>());
            }

            return Task.FromResult((System.Collections.Generic.IEnumerable<string>)System.Array.Empty<string>());
        }

        public override Task<System.Collections.Generic.IEnumerable<string>> GetContexts()
        {
            // Returns the bare context names, as the other stores do.
            return Task.Run(() => Directory.EnumerateDirectories(StorageDirectory).Select(Path.GetFileName));
        }
    }
}
