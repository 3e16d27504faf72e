using System;
using System.Security;
using System.Threading.Tasks;

namespace Collector.Next.Interfaces
{
    /// <summary>
    /// A Credential (user name + password) stored for the consumer instance 
    /// </summary>
    public interface ICredential 
    {
        /// <summary>
        /// The data store generation id 
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The user name associated with this credential 
        /// </summary>
        string UserName { get;  }

        /// <summary>
        /// The context into which this credential was stored for the 
        /// consumer 
        /// </summary>
        string SecretsContext { get; }

        /// <summary>
        /// The vault provider holding the password of this credential 
        /// </summary>
        string VaultProvider { get; }

        /// <summary>
        /// The id of the secret holding the password within the vault 
        /// </summary>
        string VaultSecretId { get; }

        /// <summary>
        /// Fetches the stored password from the vault 
        /// </summary>
        Task<SecureString> GetPassword();

        /// <summary>
        /// Indicates if a password is set for this credential 
        /// </summary>
        bool IsPasswordSet { get; }

        /// <summary>
        /// stores the given password in the vault on behalf of the 
        /// current consumer instance 
        /// </summary>
        Task SetPassword(SecureString password);

        /// <summary>
        /// Removes information about this object from the vault and from the 
        /// datastore 
        /// </summary>
        Task Remove();
    }
}
