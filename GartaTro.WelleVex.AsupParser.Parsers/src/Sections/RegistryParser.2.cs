using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.Registry;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.Registry;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that breaks down a registry entry
    /// </summary>
    public class RegistryParser : ParserBase<Registry>
    {
        /// <summary>
        /// Constructs a Registry parsing instance
        /// </summary>
        /// <param name="id">registry as an id</param>
        /// <param name="ingest">The segment of string to parse</param>
        public RegistryParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        /// Goes through the ingested string to construct
        /// a `Registry section`
        /// </summary>
        /// <returns>Filled in `Registry`</returns>
        public override Registry Parse()
        {
            var registryCheck = ParseRegistryCheck();

            return new Registry {
                Id = id,
                Body = ingest,
                RegistryCheck = registryCheck
            };
        }

        private RegistryCheck ParseRegistryCheck()
        {
            // The title is lazily matched up to the line just before the 14-dash underline, and
            // the body runs to the end of the ingest.
            var match = Regex.Match(ingest, @"(?s)(Registry.+?)\n-{14}\n(.+)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var generalInfo = new RegistryCheckParser(title, items).Parse();

            return generalInfo;
        }
    }
}
