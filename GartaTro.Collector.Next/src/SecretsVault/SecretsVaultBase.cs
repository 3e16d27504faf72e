/*
 * Shared base for the vault providers. It keeps the session and builds a logger tagged SecretVault
 * from the session's log. Each context-free overload forwards to its abstract context-taking
 * counterpart with a null context. Each provider therefore decides what a null context means, and
 * with it where its default secrets live.
 */
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.SecretsVault
{
    public abstract class SecretsVaultBase : RuntimeObjectBase, ISecretsVault
    {
        public ICollectorSessionInformation Session { get; }
        public ContextLogger Trace { get; }
        public abstract string ProviderId { get; }

        /// <summary>
        /// The session may be null; session?.Log then hands a null log to ContextLogger.
        /// </summary>
        protected SecretsVaultBase(ICollectorSessionInformation session) : base("SecretVault", null)
        {
            this.Session = session;
            Trace = new ContextLogger(session?.Log, "SecretVault");
        }

        /// <summary>
        /// Context-free calls pass null, which each provider maps to its own default context.
        /// </summary>
        public Task SetSecret(string id, SecureString secret) => SetSecret(null, id, secret);
        public abstract Task SetSecret(string context, string id, SecureString secret);

        public Task<SecureString> GetSecret(string id) => GetSecret(null, id);
        public abstract Task<SecureString> GetSecret(string context, string id);

        public Task<IEnumerable<string>> GetSecretIds() => GetSecretIds(null);
        public abstract Task<IEnumerable<string>> GetSecretIds(string context);

        public abstract Task DeleteContext(string context);

        public Task<IDictionary<string, SecureString>> GetSecrets(IEnumerable<string> ids) => GetSecrets(null, ids);
        public abstract Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids);
    }
}
