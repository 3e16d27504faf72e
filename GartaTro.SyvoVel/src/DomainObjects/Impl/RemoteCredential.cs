/*
 * The credential the remote credential controller builds: all values are fixed at construction.
 */
using System.Collections.Generic;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.DomainObjects.Impl
{
    public class RemoteCredential : IRemoteCredential
    {
        public RemoteCredential(CommunicationProtocol communicationProtocol, SshElevationMethod? sshElevationMethod, List<ICredential> credentials)
        {
            CommunicationProtocol = communicationProtocol;
            SshElevationMethod = sshElevationMethod;
            Credentials = credentials;
        }

        public CommunicationProtocol CommunicationProtocol { get; }
        public SshElevationMethod? SshElevationMethod { get; }
        public List<ICredential> Credentials { get; }
    }
}
