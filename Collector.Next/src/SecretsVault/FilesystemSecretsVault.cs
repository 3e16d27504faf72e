/*
 * Stores secrets in encrypted files under ./Vault/<account name>, with one file per context. Each
 * file holds a dictionary that maps an id to a Secret record. A blank context or id is replaced by
 * "_", so calls that omit them share the file "_" and the key "_". Writes go through
 * Encryption.UpdateEncryptedObject with a callback that edits the loaded dictionary in place.
 * Reads go through Encryption.LoadObject, using the same key given to the constructor. A null
 * secret removes one id, and DeleteContext removes the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Next.Interfaces;
using Newtonsoft.Json;

namespace Collector.Next.SecretsVault
{
    public class FilesystemSecretsVault : SecretsVaultBase
    {
        private readonly string _storageDirectory;
        private readonly SecureString _secretKey;
        private const string DefaultContextName = "_";
        private const string DefaultIdName = "_";

        public FilesystemSecretsVault(ICollectorSessionInformation session, SecureString key) : base(session)
        {
            _storageDirectory = @"./Vault/" + WindowsIdentity.GetCurrent().Name.Split('\\').Last();
            // CreateDirectory does nothing when the folder already exists, so constructing several
            // vaults for the same user is harmless.
            Directory.CreateDirectory(_storageDirectory);
            _secretKey = key;
        }

        public override string ProviderId => "FilesystemSecretsVault";

        public override async Task SetSecret(string context, string id, SecureString secret)
        {
            if (string.IsNullOrWhiteSpace(context))
            {
                context = DefaultContextName;
            }
            if (string.IsNullOrWhiteSpace(id))
            {
                id = DefaultIdName;
            }

            var location = _storageDirectory + @"/" + context;

            // The callback receives the dictionary by ref, so assigning a new dictionary when it
            // is null replaces what gets saved.
            await Encryption.UpdateEncryptedObject<Dictionary<string, Secret>>(_secretKey, location, (ref Dictionary<string, Secret> data) =>
            {
                if (data == null)
                    data = new Dictionary<string, Secret>();

                // A null secret means delete: the id is removed, and the rest of the context file
                // is rewritten unchanged.
                if (secret == null)
                {
                    data.Remove(id);
                }
                else
                {
                    // Overwrites any earlier entry with the same id and stamps it with the current
                    // UTC time.
                    data[id] = new Secret(id, secret);
                }

                return Task.CompletedTask;
            });
        }

        public override async Task<SecureString> GetSecret(string context, string id)
        {
            // The context file is loaded before the id is defaulted. A null id therefore looks up
            // "_" in that file.
            Dictionary<string, Secret> data = await GetSecrets(context);

            if (string.IsNullOrWhiteSpace(id))
            {
                id = DefaultIdName;
            }

            Secret secret = null;
            // When nothing was loaded, data is null, secret stays null and the method returns null
            // instead of throwing.
            data?.TryGetValue(id, out secret);
            return secret?.SecretValue;
        }

        private Task<Dictionary<string, Secret>> GetSecrets(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
            {
                context = DefaultContextName;
            }
            var location = _storageDirectory + @"/" + context;
            
            return Encryption.LoadObject<Dictionary<string, Secret>>(_secretKey, location);
        }

        public override async Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids)
        {
            var secrets = new Dictionary<string, SecureString>();
            if (ids == null) return secrets;
            // Materialises the ids once, so a lazy sequence isn't enumerated twice by Any and
            // foreach.
            var idArray = ids as string[] ?? ids.ToArray();
            if (!idArray.Any()) return secrets;

            Dictionary<string, Secret> data = await GetSecrets(context);
            if (data == null) return secrets;

            foreach (var id in idArray)
            {
                // A missing context file has already returned an empty result above.
                if (data.TryGetValue(id, out Secret secret))
                {
                    // Ids that are absent from the file are left out, so the result can be smaller
                    // than the ids passed in.
                    secrets[id] = secret.SecretValue;
                }
            }

            return secrets;
        }

        public override async Task<IEnumerable<string>> GetSecretIds(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
            {
                context = DefaultContextName;
            }
            var location = _storageDirectory + @"/" + context;

            var data = await Encryption.LoadObject<Dictionary<string, Secret>>(_secretKey, location);

            // With no data, the Keys view is null and an empty list is returned instead.
            IEnumerable<string> ids = data?.Keys;
            return ids ?? new List<string>();
        }

        public override Task DeleteContext(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
            {
                context = DefaultContextName;
            }
            var location = _storageDirectory + @"/" + context;

            // File.Delete does not throw for a missing file, so deleting an unknown context
            // succeeds silently.
            File.Delete(location);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Serialized record stored per id. SecretValue passes through SecureStringConverter, and
        /// the parameterless constructor supplies defaults that stored JSON values replace.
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
                Type = @"PASSWORD";
                TimestampSet = DateTime.UtcNow;
            }
            public Secret(string id, SecureString secret)
            {
                Id = id;
                SecretValue = secret;
                Type = @"PASSWORD";
                TimestampSet = DateTime.UtcNow;
            }
        }
    }
}
