/*
 * Keeps a named, persisted set of credentials. The group record (Id, Name and vault secret ids) is
 * stored in an IDataStore under StorageContext, keyed by the group Id, while the secrets
 * themselves live in the vault under SecretsContext. _credentialsCache is the working copy: each
 * change to it, or to Name, is followed by UpdateStorage, which rewrites the record or deletes it
 * when the group is empty. The Guid constructor loads an existing group through Reload, and the
 * name constructor creates a new group that has no record yet.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class CredentialGroup : ICredentialGroup
    {
        private readonly ICredentialGroupsManager _manager;
        private string StorageContext { get; }
        private string SecretsContext { get; }
        private ISecretsVault Secrets { get; }
        private IDataStore DataStore { get; }

        public Guid Id { get; } = Guid.NewGuid();

        public string Name { get; private set; }
        private readonly List<ICredential> _credentialsCache = new List<ICredential>();

        public CredentialGroup(ICredentialGroupsManager credentialManager, string storageContext, string secretsContext, string credentialGroupName)
        {
            // The manager supplies the vault and data store that this group uses.
            Enforce.NotNull(credentialManager, nameof(credentialManager));
            Enforce.NotNull(credentialManager.Session, "Session");

            Secrets = credentialManager.Secrets;
            DataStore = credentialManager.DataStore;
            _manager = credentialManager;

            StorageContext = storageContext;
            SecretsContext = secretsContext;
            Name = credentialGroupName;
        }

        /// <summary>
        /// Starts with a null name, then Reload fills Name and credentials from storage; the
        /// constructor waits for that, so constructing a group does store and vault I/O.
        /// </summary>
        public CredentialGroup(ICredentialGroupsManager credentialManager, string storageContext, string secretsContext, Guid id)
            : this(credentialManager, storageContext, secretsContext, (string)null)
        {
            Id = id;
            Task.Run(async () =>
            {
                await Reload().ConfigureAwait(false);
            }).Wait();
        }

        private Task UpdateStorage()
        {
            // An empty group is written as null, which removes its record, so Rename on a group
            // with no credentials deletes the record rather than saving the name.
            var toStore = _credentialsCache.Any() ? new CredentialGroupStorage(this) : null;
            return DataStore.SetData(StorageContext, Id.ToString(), toStore);
        }

        private Task RemoveFromStorage()
        {
            return DataStore.SetData<CredentialGroupStorage>(StorageContext, Id.ToString(), null);
        }

        public async Task Reload()
        {
            // Clearing first means a missing record, or one with a different Id, leaves the group
            // empty and keeps its current Name.
            _credentialsCache.Clear();

            var storageRecord = await DataStore.GetData<CredentialGroupStorage>(StorageContext, Id.ToString());
            if (storageRecord?.Id != Id) return;

            Name = storageRecord.Name;
            // One bulk vault lookup covers all stored secret ids, and each returned key is a
            // VaultSecretId that BuildCredential parses back into a user name and Id.
            foreach (var kvp in await Secrets.GetSecrets(SecretsContext, storageRecord.CredentialIds))
            {
                _credentialsCache.Add(Credential.BuildCredential(Secrets, SecretsContext, kvp.Key, kvp.Value));
            }
        }

        public Task Rename(string newName)
        {
            Name = newName;
            return UpdateStorage();
        }

        /// <summary>
        /// Returns a copy, so changes to the array do not affect the group.
        /// </summary>
        public ICredential[] Credentials => _credentialsCache.ToArray();



        public Task<IDictionary<Guid, string>> GetCredentialIds()
        {
            // Two credentials with the same Id in the group would make ToDictionary throw
            // ArgumentException.
            return Task.FromResult((IDictionary<Guid, string>)Credentials.ToDictionary(r => r.Id, r => r.UserName));
        }

        public async Task AddCredential(string username, SecureString password)
        {
            // The manager creates the credential and stores its password in the vault before the
            // group record is updated.
            var credential = await _manager.MakeCredential(username, password).ConfigureAwait(false);
            await AddCredential(credential).ConfigureAwait(false);
        }

        public Task AddCredential(ICredential credential)
        {
            // No duplicate check is made, and the record is rewritten with every credential's
            // VaultSecretId.
            _credentialsCache.Add(credential);
            return UpdateStorage();
        }

        public ICredential GetCredential(Guid id)
        {
            // Returns null when no credential has that Id.
            return _credentialsCache.Find(r => r.Id == id);
        }

        public async Task RemoveCredential(Guid id)
        {
            var match = _credentialsCache.Find(r => r.Id == id);
            // An unknown Id is ignored without error.
            if (match == null) return;

            _credentialsCache.Remove(match);

            // The credential's secret is cleared in the vault before the group record changes.
            await match.Remove();

            // Removing the last credential deletes the group's record instead of storing an empty
            // list.
            if (_credentialsCache.Any())
            {
                await UpdateStorage();
            }
            else
            {
                await RemoveFromStorage();
            }
        }

        /// <summary>
        /// Stored shape of a group, where CredentialIds holds VaultSecretId strings that Reload
        /// passes back to the vault.
        /// </summary>
        private sealed class CredentialGroupStorage
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public IEnumerable<string> CredentialIds { get; set; }

            public CredentialGroupStorage(ICredentialGroup source = null)
            {
                // A null source leaves every property at its default.
                if (source == null) return;
                Id = source.Id;
                Name = source.Name;
                CredentialIds = source.Credentials.Select(r => r.VaultSecretId);
            }
        }
    }
}
