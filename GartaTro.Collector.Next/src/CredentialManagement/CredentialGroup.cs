/*
 * Holds a named group of remote credentials and saves its layout as one record in the data store
 * under the group id. The record keeps the protocol, the elevation method and the vault keys of
 * the logins, while the passwords stay in the vault. Reload rebuilds the in-memory list from that
 * record plus vault lookups. Every change to the list is followed by a rewrite of the whole
 * record, and removing the last remote credential deletes the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class CredentialGroup : ICredentialGroup
    {
        private readonly ICredentialGroupsManager _manager;

        private string StorageContext { get; }
        private string SecretsContext { get; }
        private ISecretsVault Secrets { get; }
        private IDataStore DataStore { get; }

        /// <summary>
        /// This list is the group's working state, and Credentials hands out an array copy of it,
        /// so callers cannot change it directly.
        /// </summary>
        private readonly List<RemoteCredential> _credentialsCache = new List<RemoteCredential>();

        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// A group built by name is only held in memory, because UpdateStorage writes null until at
        /// least one remote credential exists.
        /// </summary>
        public CredentialGroup(ICredentialGroupsManager credentialManager, string storageContext, string secretsContext, string credentialGroupName)
        {
            Enforce.NotNull(credentialManager, nameof(credentialManager));
            Enforce.NotNull(credentialManager.Session, nameof(credentialManager.Session));

            Secrets = credentialManager.Secrets;
            DataStore = credentialManager.DataStore;
            _manager = credentialManager;
            StorageContext = storageContext;
            SecretsContext = secretsContext;
            Name = credentialGroupName;
        }

        public CredentialGroup(ICredentialGroupsManager credentialManager, string storageContext, string secretsContext, Guid id)
            : this(credentialManager, storageContext, secretsContext, (string)null)
        {
            Id = id;
            // The load runs on the thread pool and the constructor waits for it, so a group built
            // by id already holds its stored name and credentials.
            Task.Run(async () => { await Reload().ConfigureAwait(false); }).Wait();
        }

        public RemoteCredential[] Credentials => _credentialsCache.ToArray();

        public string Name { get; private set; }

        public async Task Reload()
        {
            _credentialsCache.Clear();
            var credentialGroupStorage = await DataStore.GetData<CredentialGroupStorage>(StorageContext, Id.ToString());
            // A missing record, or one with a different id, leaves the list empty and Name
            // unchanged, which is null for groups built by id.
            if (credentialGroupStorage?.Id != Id)
                return;

            Name = credentialGroupStorage.Name;

            foreach (var remoteCredentialStorage in credentialGroupStorage.RemoteCredentials)
            {
                var cred = new RemoteCredential
                {
                    SshElevationMethod = remoteCredentialStorage.SshElevationMethod,
                    CommunicationProtocol = remoteCredentialStorage.CommunicationProtocol
                };

                // All vault keys of one remote credential are resolved in a single call.
                // BuildCredential then recovers the user name and id from each "user:guid" key and
                // seeds the fetched secret, so no second vault read is needed.
                var secrets = await Secrets.GetSecrets(SecretsContext, remoteCredentialStorage.VaultSecretIds);
                cred.Credentials = secrets
                    .Select(secret => Credential.BuildCredential(Secrets, SecretsContext, secret.Key, secret.Value))
                    .ToList<ICredential>();
                _credentialsCache.Add(cred);
            }
        }

        public Task Rename(string newName)
        {
            Name = newName;
            // For a group with no remote credentials, UpdateStorage writes null, so the new name
            // is not persisted.
            return UpdateStorage();
        }

        public Task<IDictionary<Guid, string>> GetCredentialIds()
        {
            var names = new Dictionary<Guid, string>();
            foreach (var remoteCredential in Credentials)
            {
                // Expects each remote credential to contain a login whose id equals its own Id;
                // First throws otherwise, and a repeated id makes Add throw.
                var mainCredential = remoteCredential.Credentials.First(credential => credential.Id == remoteCredential.Id);
                names.Add(mainCredential.Id, mainCredential.UserName);
            }
            return Task.FromResult((IDictionary<Guid, string>)names);
        }

        public async Task AddRemoteCredential(string username, SecureString password, string communicationProtocol, string sshElevationMethod)
        {
            await AddRemoteCredential(new Dictionary<string, SecureString> { { username, password } }, communicationProtocol, sshElevationMethod);
        }

        public async Task AddRemoteCredential(Dictionary<string, SecureString> credentials, string communicationProtocol, string sshElevationMethod)
        {
            var remoteCredential = new RemoteCredential
            {
                CommunicationProtocol = communicationProtocol,
                SshElevationMethod = sshElevationMethod,
                Credentials = new List<ICredential>()
            };
            foreach (var credential in credentials)
            {
                // Each password is written to the vault here, before the group record is saved.
                var safeCredential = await _manager.MakeCredential(credential.Key, credential.Value).ConfigureAwait(false);
                remoteCredential.Credentials.Add(safeCredential);
            }
            await AddRemoteCredential(remoteCredential);
        }

        public Task AddRemoteCredential(RemoteCredential credential)
        {
            _credentialsCache.Add(credential);
            return UpdateStorage();
        }

        public RemoteCredential GetRemoteCredential(Guid id)
        {
            return _credentialsCache.Find(remoteCredential => remoteCredential.Id == id);
        }

        public async Task RemoveRemoteCredential(Guid id)
        {
            var cred = GetRemoteCredential(id);
            if (cred == null)
                return;
            _credentialsCache.Remove(cred);
            // Each login's vault entry is cleared through Remove before the record is rewritten or
            // deleted.
            foreach (var credential in cred.Credentials)
                await credential.Remove();

            if (_credentialsCache.Any())
                await UpdateStorage();
            else
                await RemoveFromStorage();
        }

        private Task UpdateStorage()
        {
            // An empty group is stored as null, which both data stores treat as deletion.
            var storage = _credentialsCache.Any() ? new CredentialGroupStorage(this) : null;
            return DataStore.SetData(StorageContext, Id.ToString(), storage);
        }

        private Task RemoveFromStorage()
        {
            return DataStore.SetData(StorageContext, Id.ToString(), (CredentialGroupStorage)null);
        }

        private sealed class RemoteCredentialStorage
        {
            public List<string> VaultSecretIds { get; set; }
            public string SshElevationMethod { get; set; }
            public string CommunicationProtocol { get; set; }
        }

        private sealed class CredentialGroupStorage
        {
            /// <summary>
            /// With no source the properties stay unset, ready for the deserializer to fill them.
            /// </summary>
            public CredentialGroupStorage(ICredentialGroup source = null)
            {
                if (source == null)
                    return;
                Id = source.Id;
                Name = source.Name;
                // Only the Credentials array copy is taken now; the Select is deferred and runs
                // when the record is serialized.
                RemoteCredentials = source.Credentials.Select(
                    remoteCredential =>
                        new RemoteCredentialStorage
                        {
                            VaultSecretIds = remoteCredential.Credentials.Select(credential => credential.VaultSecretId).ToList(),
                            SshElevationMethod = remoteCredential.SshElevationMethod,
                            CommunicationProtocol = remoteCredential.CommunicationProtocol
                        });
            }

            public Guid Id { get; set; }
            public string Name { get; set; }
            public IEnumerable<RemoteCredentialStorage> RemoteCredentials { get; set; }
        }
    }
}
