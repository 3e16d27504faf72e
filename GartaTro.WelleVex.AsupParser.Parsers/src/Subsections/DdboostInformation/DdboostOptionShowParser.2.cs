/*
 * Reads the DDBOOST option lines into a key/value dictionary through KeyValueBuilder.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostOptionShowParser : ParserBase<DdboostOptionShow>
    {
        public DdboostOptionShowParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostOptionShow Parse()
        {
            // The greedy key splits each line at its last colon, so "a: b: c" gives key "a: b" and
            // value "c"; the value may be empty.
            const string pattern = @"(?m)^(.+):\s?(.*)$";
            var properties = KeyValueBuilder.Build(ingest, pattern);

            var section = new DdboostOptionShow
            {
                Id = id,
                Body = ingest,
                Properties = properties
            };

            return section;
        }
    }
}
