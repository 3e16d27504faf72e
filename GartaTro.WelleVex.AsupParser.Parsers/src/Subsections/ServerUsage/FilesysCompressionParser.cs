/*
 * Reads the filesystem compression text into a FilesysCompression. The result holds either a
 * one-line message or three tables: active tier, cloud tier and currently used. Each table's text,
 * made of a header, a dashed line, rows and a second dashed line, goes to IndentedTableBuilder.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
    using System.Data;
    using System.Text.RegularExpressions;

    public class FilesysCompressionParser : ParserBase<FilesysCompression>
    {
        public FilesysCompressionParser(string id, string ingest) : base(id, ingest) { }

        public override FilesysCompression Parse()
        {
            string message = ParseMessage();

            DataTable activeTierTable = null;
            DataTable cloudTierTable = null;
            DataTable currentlyUsedTable = null;

            // Tables are built only when there is no message, so a message and tables never appear
            // together.
            if (string.IsNullOrEmpty(message))
            {
                activeTierTable = BuildTable(@"(?ms)(?:From:.*?)\n\s*\n(?:Active Tier:\n)?((?:.*?(?:^-{2,}?).*?$){2})");
                cloudTierTable = BuildTable(@"(?ms)(?:Cloud Tier:)\n((?:.*?(?:^-{2,}?).*?$){2})");
                currentlyUsedTable = BuildTable(@"(?ms)(?:Currently Used:\*)\n((?:.*?(?:^-{2,}?).*?$){2})");
            }

            return new FilesysCompression()
            {
                Id = id,
                Body = ingest,
                Message = message,
                ActiveTierTable = activeTierTable,
                CloudTierTable = cloudTierTable,
                CurrentlyUsedTable = currentlyUsedTable
            };
        }

        private string ParseMessage()
        {
            // Without singleline, (.*)\Z takes a single line that must end the text. So a message
            // appears only when exactly one text line follows the blank line after "From:".
            return Regex.Match(ingest, @"(?:From:.*?)\n\s*\n(?:Active Tier:\n)?(.*)\Z").Groups[1].Value.Strip();
        }

        private DataTable BuildTable(string pattern)
        {
            DataTable table = null;

            Match match = Regex.Match(ingest, pattern);
            // Each pattern has one group, so Groups.Count is 2 even without a match. In that case
            // the builder receives an empty string.
            if (match.Groups.Count == 2)
            {
                table = IndentedTableBuilder.Build(match.Groups[1].Value);
            }

            return table;
        }
    }
}
