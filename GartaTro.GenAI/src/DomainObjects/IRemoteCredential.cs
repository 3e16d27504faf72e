/*
 * Protocol, elevation method and credential list needed to connect to one remote server.
 */
using System.Collections.Generic;

namespace GartaTro.GenAI.DomainObjects
{
    public interface IRemoteCredential
    {
        CommunicationProtocol CommunicationProtocol { get; }
        SshElevationMethod SshElevationMethod { get; }
        List<ICredential> Credentials { get; }
    }
}
