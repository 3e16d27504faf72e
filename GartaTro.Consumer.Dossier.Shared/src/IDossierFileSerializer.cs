/*
 * Contract for writing a document stream to a named file in the encrypted dossier format.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Consumer.Dossier.Shared
{
    public interface IDossierFileSerializer
    {
        Task SerializeToStreamAsync(string filename, Stream document, CancellationToken cancellationToken);
    }
}
