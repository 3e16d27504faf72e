/*
 * Keeps secrets in a two-level dictionary, context then id, that lives only as long as this
 * instance. A null context or id becomes the empty string, so calls without a context all share
 * the "" entry. Every method finishes synchronously and returns an already completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Next.Interfaces;

namespace Collector.Next.SecretsVault
{
    public class InMemorySecretsVault : SecretsVaultBase
    {
        /// <summary>
        /// The outer key is the context name and the inner key is the secret id. Stored values are
        /// the caller's own SecureString instances.
        /// </summary>
        private readonly
            Dictionary<string, Dictionary<string, SecureString>> _secrets;

        public InMemorySecretsVault(ICollectorSessionInformation parentSession) : base(parentSession)
        {
            _secrets =
                new Dictionary<string, Dictionary<string, SecureString>>();

            Trace.Debug(@"Secrets vault initialized");
        }

        public override string ProviderId => @"InMemory";

        public override Task SetSecret(string context, string id, SecureString secret)
        {
            if (context == null) context = string.Empty;
            if (id == null) id = string.Empty;
            Dictionary<string, SecureString> ctx;
            // The context entry is created before the null check. Removing a secret from an
            // unknown context therefore still leaves an empty context behind.
            if (!_secrets.TryGetValue(context, out ctx))
            {
                ctx = new Dictionary<string, SecureString>();
                _secrets.Add(context, ctx);
            }

            if (secret == null)
            {
                ctx.Remove(id);
            }
            else
            {
                // Stores the reference itself. If the caller later disposes or changes the
                // SecureString, the stored secret is affected too.
                ctx[id] = secret;
            }

            return Task.CompletedTask;
        }

        public override Task<SecureString> GetSecret(string context, string id)
        {
            if (context == null) context = string.Empty;
            if (id == null) id = string.Empty;
            // An unknown context yields null, just as an unknown id in a known context does.
            if (!_secrets.TryGetValue(context, out var ctx)) return Task.FromResult<SecureString>(null);

            ctx.TryGetValue(id, out var secret);
            return Task.FromResult(secret);
        }

        /// <summary>
        /// An unknown context gives an empty list. For a known context the keys are returned as a
        /// live view of that context's dictionary.
        /// </summary>
        public override Task<IEnumerable<string>> GetSecretIds(string context) =>
            Task.FromResult((_secrets.TryGetValue(context ?? string.Empty, out var secret) ? secret.Keys.AsEnumerable() : new List<string>()).AsEnumerable());

        public override Task DeleteContext(string context)
        {
            if (context == null) context = string.Empty;
            _secrets.Remove(context);
            return Task.CompletedTask;
        }

        public override Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids)
        {
            var secrets = new Dictionary<string, SecureString>();
            Enforce.NotNull(ids, nameof(ids));
            if (context == null) context = string.Empty;

            if (!_secrets.TryGetValue(context, out var ctx)) return Task.FromResult<IDictionary<string, SecureString>>(secrets);

            // Ids missing from the context are skipped, so only found ids appear in the result.
            foreach (var id in ids)
            {
                if (ctx.TryGetValue(id, out var secret))
                {
                    secrets[id] = secret;
                }
            }

            return Task.FromResult<IDictionary<string, SecureString>>(secrets);
        }
    }
}
