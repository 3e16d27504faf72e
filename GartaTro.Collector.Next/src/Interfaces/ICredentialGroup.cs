/*
 * A named group of RemoteCredential objects, identified by a Guid. Credentials and
 * GetRemoteCredential answer synchronously, while Rename, Reload, GetCredentialIds and the add and
 * remove calls are async. A credential can be added ready-made, from one username and password, or
 * from a dictionary of them; the last two also take a communication protocol and an SSH elevation
 * method.
 */
using GartaTro.Collector.Next.CredentialManagement;
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICredentialGroup
    {
        Guid Id { get; }

        string Name { get; }

        Task Rename(string newName);

        Task Reload();

        RemoteCredential[] Credentials { get; }

        Task<IDictionary<Guid, string>> GetCredentialIds();

        Task AddRemoteCredential (RemoteCredential credential);

        Task AddRemoteCredential(string username, SecureString password, string communicationProtocol, string sshElevationMethod);

        Task AddRemoteCredential(Dictionary<string, SecureString> credentials, string communicationProtocol, string sshElevationMethod);

        RemoteCredential GetRemoteCredential(Guid id);

        Task RemoveRemoteCredential(Guid id);
    }
}
