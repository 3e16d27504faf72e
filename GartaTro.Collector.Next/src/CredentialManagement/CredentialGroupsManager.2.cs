/*
 * Extends CredentialManager with credential groups stored in an IDataStore under DataContext, one
 * record per group, named by the group's Guid. The group list is loaded lazily on first use: each
 * record name is parsed as a Guid and turned into a CredentialGroup, whose constructor reads the
 * record and its secrets. Later lookups, renames and credential changes all go through that cached
 * list, and each group saves its own changes. Methods that list groups skip groups with no
 * credentials, while lookup by Id sees every cached group.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Exceptions;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class CredentialGroupsManager : CredentialManager, ICredentialGroupsManager
    {
        public IDataStore DataStore { get; }

        private List<ICredentialGroup> _credentialGroupCache;

        public string DataContext { get; }

        public CredentialGroupsManager(ICollectorSessionInformation session, string context) : base(session, context)
        {
            Enforce.NotNull(session, nameof(session));
            Enforce.NotNullOrEmpty(context, "");
            // Without a session data store an in-memory store is used, so groups last only as long
            // as this manager.
            DataStore = Session.DataStore ?? new DataStorage.InMemoryDataStore(Session);

            // A context of "Collector" gives the data context "Collector.CredentialGroups", while
            // group secrets use the unsuffixed SecurityContext from the base class.
            DataContext = context + ".CredentialGroups";
            Trace.Debug("Credential Group Manager Instantiated.");
        }

        public async Task<ICredentialGroup> GetCredentialGroup(Guid id)
        {
            Enforce.NotNull(id, nameof(id));

            // Returns null for an unknown Id, and groups with no credentials are still found here.
            return Array.Find(await GetCredentialGroupsCache(), r => r.Id == id);
        }

        private ICredentialGroup CredentialGroupRef(Guid id)
        {
            Enforce.NotNull(id, nameof(id));

            return new CredentialGroup(this, DataContext, SecurityContext, id);
        }

        private async Task LoadCredentialGroups()
        {
            // Every name in the data context must parse as a Guid or Guid.Parse throws and the
            // cache stays null, and each CredentialGroupRef blocks while its group loads.
            _credentialGroupCache = (await DataStore.GetDataNames(DataContext)).Select(r => CredentialGroupRef(Guid.Parse(r))).ToList();
        }

        private async Task<ICredentialGroup[]> GetCredentialGroupsCache()
        {
            // After the first load, the list changes only through MakeCredentialGroup.
            if (_credentialGroupCache == null)
            {
                await LoadCredentialGroups();
            }

            return _credentialGroupCache.ToArray();
        }

        public async Task<ICredentialGroup[]> GetCredentialGroups()
        {
            var credentialGroupsCache = await GetCredentialGroupsCache();
            // Hides empty groups, including new groups that have no credential yet and ids whose
            // record did not load.
            return credentialGroupsCache.Where(r => r.Credentials != null && r.Credentials.Any()).ToArray();
        }

        public async Task<ICredentialGroup> MakeCredentialGroup()
        {
            // Collects the names of all cached groups, empty ones included, so a new group does
            // not take a name already in the cache.
            var cgNames = (await GetCredentialGroupsCache()).Select(r => r.Name).Aggregate(new HashSet<string>(), (hs, str) => { hs.Add(str); return hs; });

            string cgName = null;
            // Takes the lowest unused number: with "Credential Group 0" and "Credential Group 1"
            // taken, the result is "Credential Group 2".
            for (var i = 0; i < int.MaxValue; i++)
            {
                cgName = $"Credential Group {i}";
                if (!cgNames.Contains(cgName)) break;
            }

            // The new group is only cached and gets a stored record once a credential is added to
            // it.
            var result = new CredentialGroup(this, DataContext, SecurityContext, cgName);
            // The cache is non-null here because GetCredentialGroupsCache ran above.
            _credentialGroupCache.Add(result);
            return result;
        }

        public async Task<IDictionary<Guid, string>> GetCredentialGroupIds()
        {
            var credentialGroups = await GetCredentialGroups();

            // Only non-empty groups appear, keyed by group Id with the name as the value.
            return credentialGroups.ToDictionary(r => r.Id, r => r.Name);
        }

        public async Task RenameCredentialGroup(Guid credentialGroupId, string newName)
        {
            // This method and the two below throw MatchNotFoundException for an unknown group Id
            // and otherwise hand the call to the group, which updates storage itself.
            var credentialGroup = await GetCredentialGroup(credentialGroupId);
            if (credentialGroup == null)
                throw new MatchNotFoundException($"Credential Group {credentialGroupId}");

            await credentialGroup.Rename(newName);
        }

        public async Task AddCredentialToCredentialGroup(Guid credentialGroupId, ICredential credential)
        {
            var credentialGroup = await GetCredentialGroup(credentialGroupId);
            if (credentialGroup == null)
                throw new MatchNotFoundException($"Credential Group {credentialGroupId}");

            await credentialGroup.AddCredential(credential);
        }

        public async Task RemoveCredentialFromCredentialGroup(Guid credentialGroupId, Guid credentialId)
        {
            var credentialGroup = await GetCredentialGroup(credentialGroupId);
            if (credentialGroup == null)
                throw new MatchNotFoundException($"Credential Group {credentialGroupId}");

            await credentialGroup.RemoveCredential(credentialId);
        }

        public async Task<IEnumerable<ICredential>> GetCredentials(Guid credentialGroup)
        {
            // An unknown group yields an empty array rather than null.
            return (await GetCredentialGroup(credentialGroup))?.Credentials ?? Array.Empty<ICredential>();
        }

        public async Task<IEnumerable<ICredential>> GetCredentials(IEnumerable<Guid> credentialGroups)
        {
            // Only non-empty groups are searched, and the credentials of all matching groups are
            // flattened in group order when the result is enumerated.
            return (await GetCredentialGroups()).Where(r => credentialGroups.Contains(r.Id)).SelectMany(r => r.Credentials);
        }
    }
}
