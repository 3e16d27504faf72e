/*
 * Keeps a named list of credentials in memory and mirrors it to two stores: the data store holds a
 * record keyed by the group Id under the storage context, and the secrets vault holds the
 * credentials. Each change to the list or the name rewrites the record through UpdateStorage, and
 * Reload rebuilds the list from the record and the vault.
 */
using Collector.Common.Model;
using Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Collector.Common.Interfaces;

namespace Collector.Next.CredentialManagement
{
	public class CredentialGroup : ICredentialGroup
	{
		private readonly ICredentialGroupsManager _manager;
		private string StorageContext { get; }
		private string SecretsContext { get; }
		private ISecretsVault Secrets { get; }
		private IDataStore DataStore { get; }

		public Guid Id { get; } = Guid.NewGuid();
		public String Name { get; private set; }
		
		private readonly List<ICredential> _credentialsCache = new List<ICredential>();
		/// <summary>
		/// Persisted form of a group: its Id, its name and the vault secret id of each credential,
		/// never the secrets themselves.
		/// </summary>
		private sealed class CredentialGroupStorage
		{
			public CredentialGroupStorage(ICredentialGroup source = null)
			{
				if (source == null)
					return;
				Id = source.Id;
				Name = source.Name;
				CredentialIds = source.Credentials.Select(r => r.VaultSecretId);
			}

			public Guid Id { get; set; }
			public string Name { get; set; }
			public IEnumerable<String> CredentialIds { get; set; }
		}

		public CredentialGroup(ICredentialGroupsManager credentialManager, String storageContext, String secretsContext, String credentialGroupName)
		{
			Enforce.NotNull(credentialManager, nameof(credentialManager));
			Enforce.NotNull(credentialManager.Session, nameof(ICredentialGroupsManager.Session));

			Secrets = credentialManager.Secrets;
			DataStore = credentialManager.DataStore;
			_manager = credentialManager;
			StorageContext = storageContext;
			SecretsContext = secretsContext;
			Name = credentialGroupName;
		}

		/// <summary>
		/// Opens an existing group: Name starts null and the given Id replaces the generated one
		/// before the stored record is loaded.
		/// </summary>
		public CredentialGroup(ICredentialGroupsManager credentialManager, String storageContext, String secretsContext, Guid id) : this(credentialManager,
			storageContext, secretsContext, null)
		{
			Id = id;
			// Runs Reload on the thread pool and blocks until it completes, so the group is filled
			// when construction returns; failures arrive wrapped in AggregateException.
			Task.Run(async () => 
			{ 
				await Reload().ConfigureAwait(false); 
			}).Wait();
		}

		private Task UpdateStorage()
		{
			// An empty group is written as null, so its name is stored only while it holds at
			// least one credential.
			var obj = _credentialsCache.Any() ? new CredentialGroupStorage(this) : null;
			return DataStore.SetData(StorageContext, Id.ToString(), obj);
		}

		private Task RemoveFromStorage()
		{
			return DataStore.SetData<CredentialGroupStorage>(StorageContext, Id.ToString(), null);
		}

		
		public async Task Reload()
		{
			_credentialsCache.Clear();
			var storage = await DataStore.GetData<CredentialGroupStorage>(StorageContext, Id.ToString());
			// Also returns when the stored Id differs, leaving the cache empty.
			if (storage?.Id != Id) return; //Nothing in storage.
			Name = storage.Name;

			var credentialSecretIds = storage.CredentialIds;
			// Each secret the vault returns for the stored ids is rebuilt into a credential from
			// its key and value.
			var credentialSecrets = await Secrets.GetSecrets(SecretsContext, credentialSecretIds);
			foreach (var credential in credentialSecrets)
			{
				_credentialsCache.Add(Credential.BuildCredential(Secrets, SecretsContext, credential.Key, credential.Value));
			}

		}

		public Task Rename(string newName)
		{
			Name = newName;
			return UpdateStorage();
		}

		public ICredential[] Credentials
		{
			get
			{
				// Returns a copy, so callers cannot change the cache.
				return _credentialsCache.ToArray();
			}
		}

		public Task<IDictionary<Guid, string>> GetCredentialIds()
		{
			return Task.FromResult<IDictionary<Guid, string>>(Credentials.ToDictionary(r => r.Id, r => r.UserName));
		}

		public async Task AddCredential(string username, SecureString password)
		{
			var credential = await _manager.MakeCredential(username, password).ConfigureAwait(false);
			await AddCredential(credential).ConfigureAwait(false);
		}
		public Task AddCredential(ICredential credential)
		{
			// No duplicate check: adding the same credential twice keeps both entries.
			_credentialsCache.Add(credential);
			return UpdateStorage();
		}
		public ICredential GetCredential(Guid id)
		{
			return _credentialsCache.FirstOrDefault(r => r.Id == id);
		}
		/// <summary>
		/// An unknown id is ignored; otherwise the credential leaves the cache, removes itself, and
		/// the record is rewritten, or cleared when it was the last one.
		/// </summary>
		public async Task RemoveCredential(Guid id)
		{
			var cred = _credentialsCache.FirstOrDefault(r => r.Id == id);
			if (cred == null) return;
			_credentialsCache.Remove(cred);
			await cred.Remove();
			if (_credentialsCache.Any())
			{
				await UpdateStorage();
			}
			else
			{
				await RemoveFromStorage();
			}
		}
	}
}
