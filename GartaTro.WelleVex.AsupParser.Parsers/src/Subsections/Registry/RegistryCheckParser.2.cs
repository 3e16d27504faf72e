/*
 * Turns registry check lines of the form "key=value" into Properties, splitting at the first '='.
 * The raw text is kept as Body.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.Registry;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.Registry
{
	public class RegistryCheckParser : ParserBase<RegistryCheck>
	{
		public RegistryCheckParser(string id, string ingest) : base(id, ingest) { }

		public override RegistryCheck Parse()
		{
			var keyValues = KeyValueBuilder.Build(ingest, @"(.+?)=(.*)");

			return new RegistryCheck
			{
				Id = id,
				Body = ingest,
				Properties = keyValues
			};
		}
	}
}
