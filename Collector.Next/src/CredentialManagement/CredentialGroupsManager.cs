/*
 * Extends the credential manager with credential groups stored under the context name plus
 * '.CredentialGroups'. The group list is built lazily on first use from the data store's entry
 * names and cached for this instance; groups made here join only the cache and reach the store
 * once they get a credential. Rename, add and remove look a group up by Id and throw
 * MatchNotFoundException when none matches.
 */
using Collector.Next.DataStorage;
using Collector.Next.Exceptions;
using Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Collector.Common.Interfaces;

namespace Collector.Next.CredentialManagement
{
	public class CredentialGroupsManager : CredentialManager, ICredentialGroupsManager
	{
		public IDataStore DataStore { get; }
		public String DataContext { get; }

		public CredentialGroupsManager(ICollectorSessionInformation session, string context) : base(session, context)
		{
			Enforce.NotNull(session, nameof(session));
			Enforce.NotNullOrEmpty(context, "");

			// Falls back to a new InMemoryDataStore when the session supplies none.
			DataStore = Session.DataStore ?? new InMemoryDataStore(Session);
			DataContext = context + ".CredentialGroups";

			Trace.Debug("Credential Group Manager Instantiated.");
		}

		public async Task<ICredentialGroup> GetCredentialGroup(Guid id)
		{
			Enforce.NotNull(id, nameof(id));
			var credGroups = await GetCredentialGroupsCache();
			return credGroups.FirstOrDefault(r => r.Id == id);
		}

		private ICredentialGroup CredentialGroupRef(Guid id)
		{
			Enforce.NotNull(id, nameof(id));
			return new CredentialGroup(this, DataContext, SecurityContext, id);
		}

		private List<ICredentialGroup> _credentialGroupCache;
		private async Task LoadCredentialGroups()
		{
			// Every entry name must parse as a Guid or Guid.Parse throws; each group's constructor
			// loads its record synchronously, so this first call reads every stored group.
			_credentialGroupCache = (await DataStore.GetDataNames(DataContext))
				.Select(r => CredentialGroupRef(Guid.Parse(r))).ToList();
		}

		private async Task<ICredentialGroup[]> GetCredentialGroupsCache()
		{
			if (_credentialGroupCache == null)
				await LoadCredentialGroups();
			return _credentialGroupCache.ToArray();
		}

		public async Task<ICredentialGroup[]> GetCredentialGroups()
		{
			// Groups with no credentials are left out, including new ones not yet saved, though
			// GetCredentialGroup still finds them.
			return (await GetCredentialGroupsCache()).Where(r=>r.Credentials != null && r.Credentials.Any()).ToArray();
		}

		public async Task<ICredentialGroup> MakeCredentialGroup()
		{
			var credentialsNames= (await GetCredentialGroupsCache()).Select(r=>r.Name).ToHashSet();
			string newName = null;

			// Picks the lowest unused number: with Credential Group 0 and Credential Group 1
			// taken, the new name is Credential Group 2.
			for (int i = 0; i < int.MaxValue; i++)
			{
				newName = $"Credential Group {i}";
				if (!credentialsNames.Contains(newName))
					break;
			}

			var result = new CredentialGroup(this, DataContext, SecurityContext, newName);
			// The cache is non-null here because GetCredentialGroupsCache ran above.
			_credentialGroupCache.Add(result);
			return result;
		}

		public async Task<IDictionary<Guid, String>> GetCredentialGroupIds()
		{
			var credGroups = await GetCredentialGroups();
			return credGroups.ToDictionary(r => r.Id, r => r.Name);
		}

		public async Task RenameCredentialGroup(Guid credentialGroupId, string newName)
		{
			var credGroup = await GetCredentialGroup(credentialGroupId);
			if (credGroup == null)
				throw new MatchNotFoundException($"Credential Group {credentialGroupId}");
			await credGroup.Rename(newName);
		}
		public async Task AddCredentialToCredentialGroup(Guid credentialGroupId, ICredential credential)
		{
			var credGroup = await GetCredentialGroup(credentialGroupId);
			if (credGroup == null)
				throw new MatchNotFoundException($"Credential Group {credentialGroupId}");
			await credGroup.AddCredential(credential);
		}
		public async Task RemoveCredentialFromCredentialGroup(Guid credentialGroupId, Guid credentialId)
		{

			var credGroup = await GetCredentialGroup(credentialGroupId);
			if (credGroup == null)
				throw new MatchNotFoundException($"Credential Group {credentialGroupId}");
			await credGroup.RemoveCredential(credentialId);
		}

		public async Task<IEnumerable<ICredential>> GetCredentials(Guid credentialGroup)
		{
			var credGroup = await GetCredentialGroup(credentialGroup);
			// An unknown group id yields an empty sequence rather than an exception.
			return credGroup?.Credentials ?? Array.Empty<ICredential>();
		}

		public async Task<IEnumerable<ICredential>> GetCredentials(IEnumerable<Guid> credentialGroups)
		{
			var credGroups = await GetCredentialGroups();
			// Only groups with credentials are matched; unknown ids are ignored, and the result is
			// evaluated lazily when enumerated.
			return credGroups.Where(r=>credentialGroups.Contains(r.Id)).SelectMany(r=>r.Credentials);
		}
	}
}
