/*
 * Represents one login whose password is kept in a secrets vault under the key "UserName:Id". The
 * password is fetched on first use and cached in the instance, and SetPassword writes to the vault
 * before it updates the cache.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class Credential : ICredential
    {
        private readonly ISecretsVault _secretsVault;
        private SecureString _secret;

        /// <summary>
        /// A new instance gets a fresh id unless a constructor supplies one, and this id forms half
        /// of the vault key.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        public Credential(ISecretsVault secretsVault, string secretsContext, string usernameOrSecretId)
        {
            _secretsVault = secretsVault;
            SecretsContext = secretsContext;
            // A value such as "user:guid" splits into a user name and an id, while a plain "user"
            // keeps the generated id; the user name is everything before the last colon, and
            // Guid.Parse throws if the part after it is not a GUID.
            var separator = usernameOrSecretId.LastIndexOf(':');
            UserName = separator < 0 ? usernameOrSecretId : usernameOrSecretId.Substring(0, separator);
            if (separator >= 0)
                Id = Guid.Parse(usernameOrSecretId.Substring(separator + 1));
        }

        public Credential(ISecretsVault secretsVault, string secretsContext, string userName, Guid credentialId)
        {
            _secretsVault = secretsVault;
            SecretsContext = secretsContext;
            UserName = userName;
            Id = credentialId;
        }

        public Credential(ISecretsVault secretsVault, ICredential other) : this(secretsVault, other.SecretsContext, other.UserName, other.Id)
        {
        }

        public string SecretsContext { get; }

        public string VaultProvider { get; private set; }

        public string UserName { get; }

        public string VaultSecretId => $"{UserName}:{Id}";

        /// <summary>
        /// Blocks on GetPassword, which may query the vault on first access.
        /// </summary>
        public bool IsPasswordSet => GetPassword().Result != null;

        public async Task<SecureString> GetPassword()
        {
            // A fetched secret is reused, but a null result or a vault error leaves the cache
            // empty, so the next call asks the vault again.
            if (_secret != null)
                return _secret;
            try
            {
                _secret = await _secretsVault.GetSecret(SecretsContext, VaultSecretId);
            }
            catch (Exception)
            {
                throw;
            }

            return _secret;
        }

        public async Task SetPassword(SecureString password)
        {
            await _secretsVault.SetSecret(SecretsContext, VaultSecretId, password);
            // VaultProvider is set only after a vault write, so it stays null for credentials that
            // were only read.
            VaultProvider = _secretsVault.ProviderId;
            _secret = password;
        }

        public Task Remove()
        {
            return SetPassword(null);
        }

        internal static Credential BuildCredential(ISecretsVault secretsVault, string secretsContext, string secretId, SecureString secret)
        {
            return new Credential(secretsVault, secretsContext, secretId)
            {
                _secret = secret
            };
        }
    }
}
