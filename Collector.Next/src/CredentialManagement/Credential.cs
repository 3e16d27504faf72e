/*
 * Represents a named credential whose secret lives in a secrets vault under the key "user:guid",
 * and caches that secret after the first read or write. Reads swallow vault errors and yield null,
 * while writes go straight to the vault and record which provider stored the secret.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using Collector.Next.Interfaces;

namespace Collector.Next.CredentialManagement
{
    public class Credential : ICredential
    {
        private readonly ISecretsVault _secretsVault;
        /// <summary>
        /// Caches the last secret read or written; once non-null, GetPassword no longer calls the
        /// vault.
        /// </summary>
        private SecureString _secret;

        public Guid Id { get; } = Guid.NewGuid();

        public Credential(ISecretsVault secretsVault, string secretsContext, string usernameOrSecretId)
        {
            _secretsVault = secretsVault;
            SecretsContext = secretsContext;
            // The input is either "user" or "user:guid", the same shape as VaultSecretId. Without
            // a guid part a fresh Id is kept. A non-GUID last part makes Guid.Parse throw, and
            // the user name is everything before the last ':'.
            var separator = usernameOrSecretId.LastIndexOf(':');
            UserName = separator < 0 ? usernameOrSecretId : usernameOrSecretId.Substring(0, separator);
            if (separator >= 0) Id = Guid.Parse(usernameOrSecretId.Substring(separator + 1));
        }

        public Credential(ISecretsVault secretsVault, string secretsContext, string userName, Guid credentialId)
        {
            _secretsVault = secretsVault;
            SecretsContext = secretsContext;
            UserName = userName;
            Id = credentialId;
        }

        public Credential(ISecretsVault secretsVault, ICredential other) : this(secretsVault, other.SecretsContext,
            other.UserName, other.Id)
        {
        }

        public string SecretsContext { get; }
        public string VaultProvider { get; private set; }
        public string UserName { get; }

        /// <summary>
        /// This is the key passed to the vault on every read and write, so a change to its format
        /// would point reads at a different key than earlier writes.
        /// </summary>
        public string VaultSecretId => $"{UserName}:{Id}";

        public bool IsPasswordSet => GetPassword().Result != null;

        public async Task<SecureString> GetPassword()
        {
            if (_secret != null) return _secret;

            try
            {
                _secret = await _secretsVault.GetSecret(SecretsContext, VaultSecretId);
            }
            catch (Exception)
            {
                // Do not care if it is present
            }

            return _secret;
        }

        public async Task SetPassword(SecureString password)
        {
            // VaultProvider and the cache change only after the vault write completes, so a failed
            // write leaves both as they were.
            await _secretsVault.SetSecret(SecretsContext, VaultSecretId, password);
            VaultProvider = _secretsVault.ProviderId;
            _secret = password;
        }

        public Task Remove()
        {
            // Writes a null secret under the same key and clears the cache, after which
            // IsPasswordSet reads from the vault again.
            return SetPassword(null);
        }

        internal static Credential BuildCredential(ISecretsVault secretsVault, string secretsContext, string secretId,
            SecureString secret)
        {
            // The first constructor parses secretId as user or user:guid; the secret is then
            // cached directly without being written to the vault.
            var returnValue = new Credential(secretsVault, secretsContext, secretId);
            returnValue._secret = secret;
            return returnValue;
        }
    }
}
