/*
 * Reads the registry check text into a RegistryCheck whose properties come from key=value lines.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.Registry
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.Registry;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

    public class RegistryCheckParser : ParserBase<RegistryCheck>
    {
        public RegistryCheckParser(string id, string ingest) : base(id, ingest) { }

        public override RegistryCheck Parse()
        {
            // The lazy key stops at the first "=", so "a.b=1=2" captures "a.b" and "1=2".
            var properties = KeyValueBuilder.Build(ingest, @"(.+?)=(.*)");

            return new RegistryCheck() { Id = id, Body = ingest, Properties = properties };
        }
    }
}
