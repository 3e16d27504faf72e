/*
 * Finds, creates and edits the credential groups of one security context, and keeps their records
 * in a data context named after it. On first use it lists every record id in the data store and
 * builds one group per id, each of which loads itself. That list then serves all lookups, and new
 * groups are added to it. Edits are passed to the group objects, which save their own records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.DataStorage;
using GartaTro.Collector.Next.Exceptions;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class CredentialGroupsManager : CredentialManager, ICredentialGroupsManager
    {
        private List<ICredentialGroup> _credentialGroupCache;

        public CredentialGroupsManager(ICollectorSessionInformation session, string context) : base(session, context)
        {
            Enforce.NotNull(session, nameof(session));
            Enforce.NotNullOrEmpty(context);

            // When the session has no data store, a store is used that lives only as long as this
            // manager.
            DataStore = Session.DataStore ?? new InMemoryDataStore(Session);
            // For example, the context "Scan" stores group records under "Scan.CredentialGroups",
            // while the passwords use the vault context "Scan".
            DataContext = context + ".CredentialGroups";
            Trace.Debug("Credential Group Manager Instantiated.");
        }

        public IDataStore DataStore { get; }
        public string DataContext { get; }

        public async Task<ICredentialGroup> GetCredentialGroup(Guid id)
        {
            Enforce.NotNull(id, nameof(id));
            var cache = await GetCredentialGroupsCache();
            // Returns null when no group has the id, and the callers below turn that into
            // MatchNotFoundException.
            return Array.Find(cache, credentialGroup => credentialGroup.Id == id);
        }

        public async Task<ICredentialGroup[]> GetCredentialGroups()
        {
            var cache = await GetCredentialGroupsCache();
            // Groups with no remote credentials, such as newly made ones, are hidden here,
            // although GetCredentialGroup still finds them.
            return cache.Where(credentialGroup => credentialGroup.Credentials != null && credentialGroup.Credentials.Any()).ToArray();
        }

        public async Task<ICredentialGroup> MakeCredentialGroup()
        {
            var credentialGroupNames = (await GetCredentialGroupsCache()).Select(credentialGroup => credentialGroup.Name)
                .Aggregate(new HashSet<string>(), (hs, str) =>
                {
                    hs.Add(str);
                    return hs;
                });

            string credentialGroupName = null;
            // Picks the lowest free number, so with "Credential Group 0" and "Credential Group 2"
            // taken, the result is "Credential Group 1".
            for (var i = 0; i < int.MaxValue; i++)
            {
                credentialGroupName = $"Credential Group {i}";
                if (!credentialGroupNames.Contains(credentialGroupName))
                    break;
            }

            var credentialGroup = new CredentialGroup(this, DataContext, SecurityContext, credentialGroupName);
            // The field is non-null here because the awaited call above loaded it, and the new
            // group has no stored record until credentials are added.
            _credentialGroupCache.Add(credentialGroup);
            return credentialGroup;
        }

        public async Task<IDictionary<Guid, string>> GetCredentialGroupIds()
        {
            var credentialGroups = await GetCredentialGroups();
            return credentialGroups.ToDictionary(credentialGroup => credentialGroup.Id, credentialGroup => credentialGroup.Name);
        }

        public async Task RenameCredentialGroup(Guid credentialGroupId, string newName)
        {
            var credentialGroup = await GetCredentialGroup(credentialGroupId);

            if (credentialGroup == null)
                throw new MatchNotFoundException($"Credential Group {credentialGroupId}");

            await credentialGroup.Rename(newName);
        }

        public async Task AddCredentialToCredentialGroup(Guid credentialGroupId, RemoteCredential remoteCredential)
        {
            var credentialGroup = await GetCredentialGroup(credentialGroupId);
            if (credentialGroup == null)
                throw new MatchNotFoundException($"Credential Group {credentialGroupId}");

            await credentialGroup.AddRemoteCredential(remoteCredential);
        }

        public async Task RemoveCredentialFromCredentialGroup(Guid credentialGroupId, Guid credentialId)
        {
            var credentialGroup = await GetCredentialGroup(credentialGroupId);
            if (credentialGroup == null)
                throw new MatchNotFoundException($"Credential Group {credentialGroupId}");

            await credentialGroup.RemoveRemoteCredential(credentialId);
        }

        public async Task<IEnumerable<RemoteCredential>> GetCredentials(Guid credentialGroup)
        {
            var group = await GetCredentialGroup(credentialGroup);
            // An unknown group gives an empty sequence instead of an exception.
            return group?.Credentials ?? Array.Empty<RemoteCredential>();
        }

        public async Task<IEnumerable<RemoteCredential>> GetCredentials(IEnumerable<Guid> credentialGroups)
        {
            // Unknown ids are skipped, and so are groups without credentials.
            return (await GetCredentialGroups())
                .Where(credentialGroup => credentialGroups.Contains(credentialGroup.Id))
                .SelectMany(credentialGroup => credentialGroup.Credentials);
        }

        private ICredentialGroup CredentialGroupRef(Guid id)
        {
            Enforce.NotNull(id, nameof(id));

            return new CredentialGroup(this, DataContext, SecurityContext, id);
        }

        private async Task LoadCredentialGroups()
        {
            var credentialGroupIds = await DataStore.GetDataNames(DataContext);
            // Every file name in the data context must parse as a GUID, or Guid.Parse throws; each
            // group reference blocks while its record reloads.
            _credentialGroupCache = credentialGroupIds.Select(credentialGroupId => CredentialGroupRef(Guid.Parse(credentialGroupId))).ToList();
        }

        private async Task<ICredentialGroup[]> GetCredentialGroupsCache()
        {
            if (_credentialGroupCache == null)
                await LoadCredentialGroups();

            // Returns a copy, so callers that iterate it are unaffected by groups added later.
            return _credentialGroupCache.ToArray();
        }
    }
}
