/*
 * Declares two file transforms from a source path to a target path; only Parse also takes an RSA
 * key, supplied as a SecureString.
 */
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Models
{
    public interface ISiokitFileModel
    {
        Task Generate(string sourceFilePath, string targetFilePath, CancellationToken cancellationToken);
        Task Parse(string sourceFilePath, string targetFilePath, SecureString rsaKey, CancellationToken cancellationToken);
    }
}
