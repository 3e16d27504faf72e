/*
 * Reads a text file embedded in an assembly (e.g. CollectorUserFlows.json), found by its resource
 * name: the exact name first, else the one resource whose name ends with "." + the file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Collector.UI.Common.AssemblyReader
{
    public class AssemblyTextFileReader
    {
        private readonly Assembly _assembly;

        public AssemblyTextFileReader(Assembly assembly)
        {
            _assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
        }

        public async Task<string> ReadFileAsync(string fileName)
        {
            var names = _assembly.GetManifestResourceNames();
            var name = names.FirstOrDefault(n => n == fileName)
                       ?? names.SingleOrDefault(n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase))
                       ?? throw new FileNotFoundException($"Embedded resource '{fileName}' not found in {_assembly.GetName().Name}.", fileName);

            using (var stream = _assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }
    }
}
