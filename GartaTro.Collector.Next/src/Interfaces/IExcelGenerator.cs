/*
 * Generate writes its output into a FileStream the caller supplies, reports progress as a double
 * and accepts a cancellation token.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IExcelGenerator
    {
        Task Generate(FileStream stream, System.IProgress<double> progress, CancellationToken cancellationToken);
    }
}
