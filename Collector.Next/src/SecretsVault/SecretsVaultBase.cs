/*
 * Shared base for the vault providers. It keeps the session, creates a logger tagged "SecretVault"
 * from the session's log, and declares the context-aware operations each provider implements. The
 * overloads without a context pass null, and each provider maps null to its own default: "_" for
 * files, "Default" for Credential Manager and "" in memory.
 */
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Trace;
using Collector.Next.Interfaces;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;

namespace Collector.Next.SecretsVault
{
    public abstract class SecretsVaultBase : RuntimeObjectBase, ISecretsVault
    {
        public ICollectorSessionInformation Session { get; }
        public ContextLogger Trace { get; }

        protected SecretsVaultBase(ICollectorSessionInformation session) : base(@"SecretVault")
        {
            Session = session;
            // The session may be null; the logger is then built with a null log.
            Trace = new ContextLogger(session?.Log, @"SecretVault");
        }

        public abstract string ProviderId { get; }

        public abstract Task SetSecret(string context, string id, SecureString secret);
        /// <summary>
        /// Delegates with a null context. For the filesystem provider, SetSecret("x", s) therefore
        /// writes id "x" in file "_".
        /// </summary>
        public Task SetSecret(string id, SecureString secret) => SetSecret(null, id, secret);

        public abstract Task<SecureString> GetSecret(string context, string id);
        public Task<SecureString> GetSecret(string id) => GetSecret(null, id);

        public abstract Task<IEnumerable<string>> GetSecretIds(string context);

        public Task<IEnumerable<string>> GetSecretIds() => GetSecretIds(null);

        public abstract Task DeleteContext(string context);

        public abstract Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids);

        /// <summary>
        /// Uses the same null-context mapping for a batch lookup.
        /// </summary>
        public Task<IDictionary<string, SecureString>> GetSecrets(IEnumerable<string> ids) => GetSecrets(null, ids);
    }
}
