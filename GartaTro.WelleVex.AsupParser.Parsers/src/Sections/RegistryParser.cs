/*
 * Turns the registry section into a Registry record that holds the section id, the raw text and
 * the parsed registry check block.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.Registry;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.Registry;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class RegistryParser : ParserBase<Registry>
    {
        public RegistryParser(string id, string ingest):base(id, ingest)
        {
        }

        public override Registry Parse()
        {
            var registryCheck = ParseRegistryCheck();

            return new Registry
            {
                Id = id,
                Body = ingest,
                RegistryCheck = registryCheck
            };
        }

        private RegistryCheck ParseRegistryCheck()
        {
            // The title runs lazily from the first Registry to the line before a 14-dash
            // underline. Data is everything after that underline to the end of the section.
            var m = Regex.Match(ingest, @"(?s)(Registry.+?)\n-{14}\n(.+)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new RegistryCheckParser(title, data).Parse();

        }
    }
}
