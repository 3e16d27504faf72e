/*
 * Protocol, SSH elevation method and logins needed to reach one remote server. For SSH with su
 * the second login is the su user's; with sudo it carries the sudo password.
 */
using System.Collections.Generic;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.DomainObjects
{
    public interface IRemoteCredential
    {
        CommunicationProtocol CommunicationProtocol { get; }
        SshElevationMethod? SshElevationMethod { get; }
        List<ICredential> Credentials { get; }
    }
}
