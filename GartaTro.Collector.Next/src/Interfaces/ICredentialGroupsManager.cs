/*
 * Extends ICredentialManager with credential groups and exposes the IDataStore and DataContext
 * string it works with. Groups are made, listed, fetched by Guid and renamed here. Credentials are
 * added to or removed from a group by the group's id. GetCredentials takes one group id or several
 * and returns the RemoteCredentials those groups hold.
 */
using GartaTro.Collector.Next.CredentialManagement;
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICredentialGroupsManager : ICredentialManager
    {
        IDataStore DataStore { get; }

        string DataContext { get; }

        Task<ICredentialGroup> MakeCredentialGroup();

        Task<ICredentialGroup[]> GetCredentialGroups();

        Task<IDictionary<Guid, string>> GetCredentialGroupIds();

        Task<ICredentialGroup> GetCredentialGroup(Guid id);

        Task RenameCredentialGroup(Guid credentialGroupId, string newName);

        Task AddCredentialToCredentialGroup(Guid credentialGroupId, RemoteCredential remoteCredential);

        Task RemoveCredentialFromCredentialGroup(Guid credentialGroupId, Guid credentialId);

        Task<IEnumerable<RemoteCredential>> GetCredentials(Guid credentialGroup);

        Task<IEnumerable<RemoteCredential>> GetCredentials(IEnumerable<Guid> credentialGroups);
    }
}
