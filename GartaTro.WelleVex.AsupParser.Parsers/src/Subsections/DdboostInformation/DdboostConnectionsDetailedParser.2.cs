/*
 * Keeps the detailed-connections text only as a Message, with no table.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostConnectionsDetailedParser : ParserBase<DdboostConnectionsDetailed>
    {
        public DdboostConnectionsDetailedParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostConnectionsDetailed Parse()
        {
            var message = ParseMessage();

            var section = new DdboostConnectionsDetailed
            {
                Id = id,
                Body = ingest,
                Message = message
            };

            return section;
        }

        private string ParseMessage()
        {
            // Without (?s), . stops at line breaks and \Z allows only a trailing newline. The
            // value is therefore the text when it is a single line, and an empty string otherwise.
            return Regex.Match(ingest, @"\A.+\Z").Value;
        }
    }
}
