/*
 * Reads the file-replication option lines into a key/value dictionary through KeyValueBuilder.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostFileReplicationOptionShowParser : ParserBase<DdboostFileReplicationOptionShow>
    {
        public DdboostFileReplicationOptionShowParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostFileReplicationOptionShow Parse()
        {
            // The key must end in a letter or ")" and be followed by whitespace before the colon.
            // So "Option name   : enabled" gives "Option name" and "enabled", while "name: x" is
            // not matched.
            var pattern = @"(?m)^(.+[A-Za-z\)])\s+:\s?(.+)$";
            var properties = KeyValueBuilder.Build(ingest, pattern);
            
            var section = new DdboostFileReplicationOptionShow
            {
                Id = id,
                Body = ingest,
                Properties = properties
            };

            return section;
        }
    }
}
