/*
 * Keeps secrets in a two-level dictionary in process memory, keyed by context and then by id, so
 * nothing outlives the process. A null context or id maps to the empty string, which gives one
 * default bucket. Whitespace names are not normalized and stay distinct keys. Setting a null
 * secret removes that id, and DeleteContext drops a context's whole inner dictionary.
 */
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.SecretsVault
{
    public class InMemorySecretsVault : SecretsVaultBase
    {
        /// <summary>
        /// The outer key is the context and the inner key is the id. An inner map is created on the
        /// first SetSecret for its context and removed only by DeleteContext.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, SecureString>> _secrets;

        public InMemorySecretsVault(ICollectorSessionInformation parentSession) : base(parentSession)
        {
            this._secrets = new Dictionary<string, Dictionary<string, SecureString>>();
            Trace.Debug("Secrets vault initialized");
        }

        public override string ProviderId => "InMemory";

        public override Task SetSecret(string context, string id, SecureString secret)
        {
            context ??= string.Empty;
            id ??= string.Empty;
            
            // The bucket is created even when the call only removes a secret, so that context then
            // exists with no ids.
            if (!_secrets.TryGetValue(context, out var contextSecrets))
            {
                contextSecrets = new Dictionary<string, SecureString>();
                _secrets.Add(context, contextSecrets);
            }

            if (secret == null)
            {
                contextSecrets.Remove(id);
            }
            else
            {
                // Stores the caller's SecureString reference rather than a copy, so disposing it
                // elsewhere affects the stored value.
                contextSecrets[id] = secret;
            }
            
            return Task.CompletedTask;
        }

        public override Task<SecureString> GetSecret(string context, string id)
        {
            context ??= string.Empty;
            id ??= string.Empty;
            
            if (!_secrets.TryGetValue(context, out var contextSecrets))
                return Task.FromResult((SecureString) null);

            // A missing id leaves secret as null, which is returned as is.
            contextSecrets.TryGetValue(id, out var secret);

            return Task.FromResult(secret);
        }

        public override Task<IEnumerable<string>> GetSecretIds(string context)
        {
            if (!_secrets.TryGetValue(context ?? string.Empty, out var contextSecrets))
                return Task.FromResult((IEnumerable<string>)new List<string>());

            // Returns the dictionary's live key collection, so it reflects later writes to this
            // context.
            return Task.FromResult((IEnumerable<string>)contextSecrets.Keys);
        }

        public override Task DeleteContext(string context)
        {
            context ??= string.Empty;

            _secrets.Remove(context);
            return Task.CompletedTask;
        }

        public override Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids)
        {
            var secrets = new Dictionary<string, SecureString>();

            Enforce.NotNull(ids, nameof(ids));
            
            context ??= string.Empty;

            if (!_secrets.TryGetValue(context, out var contextSecrets))
                return Task.FromResult((IDictionary<string, SecureString>) secrets);

            // Only the ids that are present are copied, and missing ones are omitted.
            foreach (var id in ids)
            {
                if (contextSecrets.TryGetValue(id, out var secret))
                {
                    secrets[id] = secret;
                }
            }

            return Task.FromResult((IDictionary<string, SecureString>) secrets);
        }
    }
}
