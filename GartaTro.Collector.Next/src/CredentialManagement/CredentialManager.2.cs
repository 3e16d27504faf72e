/*
 * Creates and looks up single credentials within one security context, using the session's secrets
 * vault, or an in-memory vault when the session has none. Each credential it returns uses that
 * vault and context for reading and writing its secret.
 */
using System.Security;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class CredentialManager : ICredentialManager
    {
        public ISecretsVault Secrets { get; }

        public string SecurityContext { get; }

        public ICollectorSessionInformation Session { get; }
        protected Common.Interfaces.ITrace Trace { get; }

        public CredentialManager(ICollectorSessionInformation session, string securityContext)
        {
            Enforce.NotNull(session, nameof(session));
            Session = session;

            Secrets = session.Secrets ?? new SecretsVault.InMemorySecretsVault(Session);
            SecurityContext = securityContext;
            // Log messages from this manager are tagged "CredentialManager:{securityContext}".
            Trace = new Common.Trace.ContextLogger(session?.Log, $"{nameof(CredentialManager)}:{securityContext}");
            Trace.Debug("Credential Manager Started.");
        }

        public async Task<ICredential> MakeCredential(string username, SecureString password)
        {
            // A user name containing ':' is split by Credential, and the part after the colon must
            // be a Guid; otherwise the credential gets a fresh random Id.
            var newCredential = new Credential(Secrets, SecurityContext, username);
            // The password is stored in the vault before the credential is returned.
            await newCredential.SetPassword(password);

            return newCredential;
        }

        public Task<ICredential> GetCredential(string username, System.Guid id)
        {
            // Builds a reference only, and the vault is read later, on the first GetPassword.
            return Task.FromResult((ICredential)new Credential(Secrets, SecurityContext, username, id));
        }

        public Task<ICredential> GetCredential(string usernameOrSecretId)
        {
            // Accepts either a plain user name or a VaultSecretId such as "svc:<guid>".
            return Task.FromResult((ICredential)new Credential(Secrets, SecurityContext, usernameOrSecretId));
        }
    }
}
