/*
 * Builds the tool's IRemoteCredential from a collector-library RemoteCredential. It converts the
 * credential list and parses the protocol and elevation-method strings into enums. All work
 * happens in the constructor, so the properties only return the stored results.
 */
using System;
using System.Collections.Generic;
using GartaTro.Collector.Next.CredentialManagement;
using static GartaTro.GenAI.Infrastructure.ExtensionMethods.CredentialExtensions;

namespace GartaTro.GenAI.DomainObjects.Impl
{
    /// <summary>
    /// A wrapper around RemoteCredential that allows right-sizing the interface to the tool's needs
    /// </summary>
    public class RemoteCredentialWrapper : IRemoteCredential
    {
        private readonly List<ICredential> _credentials;
        private readonly CommunicationProtocol _communicationProtocol;
        private readonly SshElevationMethod _sshElevationMethod;

        public RemoteCredentialWrapper(RemoteCredential remoteCredential)
        {
            // Credentials are wrapped first, so each password is fetched even when a later enum
            // check throws.
            _credentials = remoteCredential.Credentials.ToDomainObject();

            // Parsing ignores case, so "SSH" and "ssh" both give Ssh. A null or unmatched name
            // throws instead of falling back to a default.
            if (!Enum.TryParse(remoteCredential.CommunicationProtocol, true, out CommunicationProtocol communicationProtocol))
            {
                throw new ArgumentOutOfRangeException($"{nameof(RemoteCredential)}.{nameof(RemoteCredential.CommunicationProtocol)} value '{remoteCredential.CommunicationProtocol}' is not supported");
            }
            _communicationProtocol = communicationProtocol;

            // The elevation method is required too: a null or unknown string throws rather than
            // becoming None.
            if (!Enum.TryParse(remoteCredential.SshElevationMethod, true, out SshElevationMethod sshElevationMethod))
            {
                throw new ArgumentOutOfRangeException($"{nameof(RemoteCredential)}.{nameof(RemoteCredential.SshElevationMethod)} value '{remoteCredential.SshElevationMethod}' is not supported");
            }
            _sshElevationMethod = sshElevationMethod;
        }

        public CommunicationProtocol CommunicationProtocol => _communicationProtocol;

        public SshElevationMethod SshElevationMethod => _sshElevationMethod;

        public List<ICredential> Credentials => _credentials;
    }
}
