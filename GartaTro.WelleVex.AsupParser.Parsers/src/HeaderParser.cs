/*
 * Builds a Header whose properties KeyValueBuilder reads from the text with a key, colon-space,
 * value pattern.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers
{
    using GartaTro.WelleVex.AsupParser.Core;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

    public class HeaderParser : ParserBase<Header>
    {
        public HeaderParser(string ingest) : base(ingest)
        {
        }

        public override Header Parse()
        {
            // The lazy key stops at the first colon-space, so the line "A: b: c" captures "A" and
            // "b: c".
            return new Header() { Properties = KeyValueBuilder.BuildList(ingest, "(.*?): (.*)") };
        }
    }
}
