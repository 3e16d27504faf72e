/*
 * Gives either an error line or a table for the enclosure topology, never both.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class EnclosureShowTopologyParser : ParserBase<EnclosureShowTopology>
    {
        public EnclosureShowTopologyParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override EnclosureShowTopology Parse()
        {
            var table = default(System.Data.DataTable);

            // Finds "**** Error" and the rest of its line. The table is only built when this comes
            // out empty.
            var error = new Regex(@"\*{4} Error.+")?.Match(ingest)?.Value?.Strip();

            if (string.IsNullOrEmpty(error))
            {
                // Takes the text from the start through the end of the second line that begins
                // with two or more dashes, which is the same span rule StorageShowAllParser uses.
                var body = new Regex(@"(?ms)(?:.*?(?:^-{2,}?).*?$){2}").Match(ingest).Value;
                if (!string.IsNullOrEmpty(body))
                {
                    table = IndentedTableBuilder.Build(body);
                }
            }

            return new EnclosureShowTopology()
            {
                Id = id,
                Body = ingest,
                Message = error,
                Table = table
            };
        }
    }
}
