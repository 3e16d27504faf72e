/*
 * Reads and writes whole text files asynchronously for the orchestrator, using the default
 * StreamReader and StreamWriter encodings.
 */
using GartaTro.RapidDiscovery.Orchestrator.Contracts;
using GartaTro.RapidDiscovery.Orchestrator.Exceptions;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
namespace GartaTro.RapidDiscovery.Orchestrator.Utilities
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryFileProvider : IRapidDiscoveryFileProvider
    {
        public async Task<string> ReadAllTextAsync(string file)
        {
            // A missing file raises the orchestrator's own exception with the localized
            // no-config-file message instead of an IO error.
            if (!File.Exists(file))
            {
                throw new RapidDiscoveryOrchestratorException(Language.RapidDiscoveryOrchestrator_Import_NoConfigFile);
            }

            using (var reader = new StreamReader(file))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public async Task WriteAllTextAsync(string file, string content)
        {
            // This constructor creates the file or overwrites its existing content; disposing the
            // writer flushes it.
            using (var writer = new StreamWriter(file))
            {
                await writer.WriteAsync(content);
            }
        }
    }
}
