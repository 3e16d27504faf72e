/*
 * Represents one user name plus a secret kept in an ISecretsVault, where it is addressed by
 * VaultSecretId in the form "userName:id". The string constructor parses that same form, so a
 * VaultSecretId turns back into the same UserName and Id. The secret is fetched lazily on the
 * first GetPassword and then cached in the instance. SetPassword writes to the vault before
 * updating the cache, and Remove goes through SetPassword with null.
 */
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Security;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.CredentialManagement
{
    public class Credential : ICredential
    {
        /// <summary>
        /// A fresh random Id unless a constructor assigns one.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        private readonly ISecretsVault _secretsVault;
        private SecureString _secret;

        public Credential(ISecretsVault secretsVault, string secretsContext, string usernameOrSecretId)
        {
            _secretsVault = secretsVault;
            SecretsContext = secretsContext;
            // "svc:<guid>" gives UserName "svc" with that Guid as Id, while a plain "svc" keeps
            // the random Id. Guid.Parse throws if the text after the first colon is not a Guid,
            // and anything after a second colon is ignored.
            var split = usernameOrSecretId.Split(':');
            UserName = split[0];
            if (split.Length > 1)
            {
                Id = Guid.Parse(split[1]);
            }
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

        /// <summary>
        /// secretId is in VaultSecretId form, so the parsing constructor recovers UserName and Id,
        /// and presetting _secret means GetPassword will not query the vault.
        /// </summary>
        internal static Credential BuildCredential(ISecretsVault secretsVault, string secretsContext, string secretId, SecureString secret)
        {
            return new Credential(secretsVault, secretsContext, secretId) { _secret = secret };
        }

        public string SecretsContext { get; }

        /// <summary>
        /// Null until SetPassword runs on this instance.
        /// </summary>
        public string VaultProvider { get; private set; }

        public string UserName { get; }

        public string VaultSecretId => $"{UserName}:{Id}";

        /// <summary>
        /// Blocks on GetPassword, so the first access may call the vault.
        /// </summary>
        public bool IsPasswordSet => GetPassword().Result != null;

        public async Task<SecureString> GetPassword()
        {
            // A cached secret is returned without a vault call, but while the cache is null each
            // call asks the vault again.
            if (_secret != null) return _secret;
            try
            {
                // Any exception from the vault is discarded and _secret stays null, so callers get
                // null rather than an error.
                _secret = await _secretsVault.GetSecret(SecretsContext, VaultSecretId);
            }
            catch (Exception)
            {
            }
            return _secret;
        }

        public async Task SetPassword(SecureString password)
        {
            // The vault write comes first, so if it throws, neither VaultProvider nor the cached
            // secret changes.
            await _secretsVault.SetSecret(SecretsContext, VaultSecretId, password);
            VaultProvider = _secretsVault.ProviderId;
            _secret = password;
        }

        public Task Remove()
        {
            // Passes null to the vault as the new secret and leaves the cached secret null.
            return SetPassword(null);
        }
    }
}
