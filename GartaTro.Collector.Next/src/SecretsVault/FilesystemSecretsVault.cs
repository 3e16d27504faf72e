/*
 * Stores secrets for each user on disk, with one encrypted file per context inside a per-user
 * folder under local application data. Each file holds a map from id to a Secret record, and that
 * record's SecretValue is serialized through SecureStringConverter. Writes go through
 * Encryption.UpdateEncryptedObject, which hands the current map to a callback that changes it in
 * place. Reads go through Encryption.LoadObject, using the same key that was passed to the
 * constructor. A null or whitespace context or id falls back to "_", so blank names from any
 * method reach the same file and entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.Collector.Next.SecretsVault
{
    public class FilesystemSecretsVault : SecretsVaultBase
    {
        private readonly string _storageDirectory;
        /// <summary>
        /// Passed unchanged to every Encryption load and update call in this class.
        /// </summary>
        private readonly SecureString _secretKey;
        
        /// <summary>
        /// A null or whitespace context becomes this value, so all such calls share the file named
        /// "_".
        /// </summary>
        private const string DefaultContextName = "_";
        private const string DefaultIdName = "_";

        public FilesystemSecretsVault(ICollectorSessionInformation session, SecureString key) : base(session)
        {
            _storageDirectory = Path.Combine(
                Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData
                ),
                "GartaTro/Vault/" +
                WindowsIdentity.GetCurrent().Name!
                    .Split('\\')
                    .Last()
            );

            // Created up front so later file writes into the folder find it. CreateDirectory does
            // nothing when the folder already exists.
            Directory.CreateDirectory(_storageDirectory);

            _secretKey = key;
        }

        public override string ProviderId => "FilesystemSecretsVault";

        public override async Task SetSecret(string context, string id, SecureString secret)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;
            
            if (string.IsNullOrWhiteSpace(id))
                id = DefaultIdName;
            
            // The context is used directly as the file name inside the storage folder.
            var file = _storageDirectory + "/" + context;
            
            // This is a read-modify-write of the whole context file. The callback receives the
            // decrypted map by ref and may replace it; a null map is turned into a new empty one.
            await Encryption.UpdateEncryptedObject<Dictionary<string, Secret>>(_secretKey, file, (ref Dictionary<string, Secret> data) =>
            {
                if (data == null)
                    data = new Dictionary<string, Secret>();

                // A null secret removes only this id, and the other ids in the context stay.
                if (secret == null)
                {
                    data.Remove(id);
                }
                else
                {
                    // Overwrites any earlier value for the id, and the new record gets a fresh UTC
                    // TimestampSet.
                    data[id] = new Secret(id, secret);
                }
                
                return Task.CompletedTask;
            });
        }

        public override async Task<SecureString> GetSecret(string context, string id)
        {
            // Loads the whole context file and then picks one entry. The result is null when no
            // map is loaded or the id is absent.
            var secrets = await GetSecrets(context);

            // Normalized the same way SetSecret does, so a blank id finds the "_" entry.
            if (string.IsNullOrWhiteSpace(id))
                id = DefaultIdName;
            
            Secret res = null;
            secrets?.TryGetValue(id, out res);
            return res?.SecretValue;
        }

        /// <summary>
        /// Shared loader that decrypts the whole context file into the id map with the vault key.
        /// </summary>
        private Task<Dictionary<string, Secret>> GetSecrets(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;

            var file = _storageDirectory + "/" + context;
            return Encryption.LoadObject<Dictionary<string, Secret>>(_secretKey, file);
        }
        
        /// <summary>
        /// Only ids that are found appear in the result, and missing ones are left out. Ids are
        /// looked up exactly as given, with no "_" substitution.
        /// </summary>
        public override async Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids)
        {
            var secrets = new Dictionary<string, SecureString>();

            if (ids == null)
                return secrets;

            // The sequence is materialized once, so both the emptiness check and the lookups use
            // the same items. An empty list returns before any file is read.
            var idArray = ids as string[] ?? ids.ToArray();
            if (!idArray.Any())
                return secrets;
            
            var suppliedSecrets = await GetSecrets(context);
            foreach (var i in idArray)
            {
                if (suppliedSecrets != null && suppliedSecrets.TryGetValue(i, out var secret))
                {
                    secrets[i] = secret.SecretValue;
                }
            }

            return secrets;
        }

        public override async Task<IEnumerable<string>> GetSecretIds(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;

            var file = _storageDirectory + "/" + context;
            var data = await Encryption.LoadObject<Dictionary<string, Secret>>(_secretKey, file);

            // The keys of the stored map, or an empty list when nothing was loaded.
            IEnumerable<string> ids = data?.Keys;
            return ids ?? new List<string>();
        }

        public override Task DeleteContext(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;

            var file = _storageDirectory + "/" + context;
            // Removes the whole context file at once. File.Delete does not throw when the file is
            // missing.
            File.Delete(file);
            return Task.CompletedTask;
        }

        /// <summary>
        /// One stored record per id. The parameterless constructor lets the deserializer create it
        /// before it sets the properties.
        /// </summary>
        private class Secret
        {
            public string Id { get; set; }
            public string Type { get; set; }
            public DateTime TimestampSet { get; set; }

            [JsonConverter(typeof(SecureStringConverter))]
            public SecureString SecretValue { get; set; }

            public Secret()
            {
                // These defaults are replaced by stored values when a record is deserialized.
                Type = "PASSWORD";
                TimestampSet = DateTime.UtcNow;
            }

            public Secret(string id, SecureString secret)
            {
                Id = id;
                SecretValue = secret;
                Type = "PASSWORD";
                TimestampSet = DateTime.UtcNow;
            }
        }
    }
}
