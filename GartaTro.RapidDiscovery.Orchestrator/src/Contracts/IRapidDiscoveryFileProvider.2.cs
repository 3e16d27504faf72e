/*
 * Asynchronous whole-file text reads and writes, addressed by file name string.
 */
using System;
using System.Threading.Tasks;

namespace GartaTro.RapidDiscovery.Orchestrator.Contracts
{
    public interface IRapidDiscoveryFileProvider
    {
        Task<String> ReadAllTextAsync(String file);
        Task WriteAllTextAsync(String file, String content);
    }
}
