/*
 * Builds a Header whose Properties come from KeyValueBuilder.BuildList over the whole ingest, with
 * a lazy first group so each key ends at its first colon-space.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers
{
	public class HeaderParser : ParserBase<Header>
	{
		public HeaderParser(string ingest) : base(ingest) { }

		public override Header Parse()
		{
			return new Header
			{
				Properties = KeyValueBuilder.BuildList(ingest, @"(.*?): (.*)")
			};
		}
	}
}
