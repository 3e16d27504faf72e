/*
 * Async store of SecureString secrets, tagged with a ProviderId. Every get, list and set comes in
 * two forms, one scoped by a context string and one without. GetSecrets returns a dictionary keyed
 * by id for a batch of ids. DeleteContext acts on a whole context at once.
 */
using Newtonsoft.Json.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ISecretsVault : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        string ProviderId { get; }

        Task<SecureString> GetSecret(string context, string id);

        Task<SecureString> GetSecret(string id);

        Task<IDictionary<string, SecureString>> GetSecrets(IEnumerable<string> ids);

        Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids);

        Task<IEnumerable<string>> GetSecretIds(string context);

        Task<IEnumerable<string>> GetSecretIds();

        Task SetSecret(string context, string id, SecureString secret);

        Task SetSecret(string id, SecureString secret);

        Task DeleteContext(string context);
    }
}
