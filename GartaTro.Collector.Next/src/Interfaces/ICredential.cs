/*
 * Represents a stored credential: a username plus a password held in a secrets vault. The password
 * is reached only through the async GetPassword and SetPassword calls. VaultProvider and
 * VaultSecretId locate the secret, and IsPasswordSet lets a caller check for a password before
 * asking for it.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Security;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICredential
    {
        /// <summary>
        /// The unique Id of this credential
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The username of the credential
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// The secret context that this credential originated from
        /// </summary>
        string SecretsContext { get; }

        /// <summary>
        /// The secret vault provider that this credential is contained
        ///     Note: this is the Id of the ISecretsVault.Id
        /// </summary>
        string VaultProvider { get; }
        /// <summary>
        /// Identifies the secret inside the vault named by VaultProvider. It is a string and is
        /// separate from the credential's own Guid Id.
        /// </summary>
        string VaultSecretId { get; }

        /// <summary>
        /// Retrieves the password for the credential
        /// </summary>
        Task<SecureString> GetPassword();

        /// <summary>
        /// Indicates that the credential's password has or has not been set
        /// </summary>
        bool IsPasswordSet { get; }

        /// <summary>
        /// Sets the password of the credential
        /// </summary>
        Task SetPassword(SecureString password);

        /// <summary>
        /// Removes the credential from the vault
        /// </summary>
        Task Remove();
    }
}
