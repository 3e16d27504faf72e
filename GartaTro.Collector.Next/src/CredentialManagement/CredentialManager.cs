/*
 * Creates vault-backed Credential objects for one security context, using the session's vault or,
 * when the session has none, an in-memory vault for this instance. The Make methods write the
 * password to the vault at once, while the GetCredential methods only build objects that fetch
 * their password on demand.
 */
using System.Security;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Interfaces;
using System.Collections.Generic;
using GartaTro.Collector.Next.SecretsVault;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class CredentialManager : ICredentialManager
    {
        public ISecretsVault Secrets { get; }
        public string SecurityContext { get; }
        public ICollectorSessionInformation Session { get; }

        protected ITrace Trace { get; }

        public CredentialManager(ICollectorSessionInformation session, string securityContext)
        {
            Enforce.NotNull(session, nameof(session));
            Session = session;
            // Each manager without a session vault gets its own in-memory vault, so secrets are
            // not shared between such managers.
            Secrets = session.Secrets ?? new InMemorySecretsVault(Session);
            SecurityContext = securityContext;

            // Log lines are tagged with the context, as in "CredentialManager:Scan".
            Trace = new ContextLogger(session.Log, "CredentialManager:" + securityContext);
            Trace.Debug("Credential Manager Started.");
        }

        public async Task<ICredential> MakeCredential(string username, SecureString password)
        {
            // A username such as "user:guid" reuses that id; otherwise a new id is generated.
            var newCredential = new Credential(Secrets, SecurityContext, username);
            await newCredential.SetPassword(password);

            return newCredential;
        }

        public async Task<RemoteCredential> MakeRemoteCredential(string username, SecureString password, string sshElevationMethod, string communicationProtocol)
        {
            var newCredential = new Credential(Secrets, SecurityContext, username);
            await newCredential.SetPassword(password);

            var remoteCredential = new RemoteCredential
            {
                Credentials = new List<ICredential>
                {
                    newCredential
                },
                SshElevationMethod = sshElevationMethod,
                CommunicationProtocol = communicationProtocol
            };

            return remoteCredential;
        }

        public Task<ICredential> GetCredential(string username, System.Guid id)
        {
            // The vault is not touched here; the password is read on the first call to
            // GetPassword.
            return Task.FromResult((ICredential)new Credential(Secrets, SecurityContext, username, id));
        }

        public Task<ICredential> GetCredential(string usernameOrSecretId)
        {
            return Task.FromResult((ICredential)new Credential(Secrets, SecurityContext, usernameOrSecretId));
        }
    }
}
