/*
 * Reads mtree compression output into an active tier table and a cloud tier table, or a message. A
 * line starting with four asterisks and a space becomes the message and skips both table searches.
 * With no such line, the message stays an empty string and each tier block that is found goes to
 * IndentedTableBuilder.
 */
using System.Data;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedFilesystemLayer;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedFilesystemLayer
{
    public class MtreeShowCompressionParser : ParserBase<MtreeShowCompression>
    {
        public MtreeShowCompressionParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override MtreeShowCompression Parse()
        {
            var message = Regex.Match(ingest, @"(\*{4}\s.+)").Groups[1].Value;
            DataTable activeTierDataTable = null;
            DataTable cloudTierDataTable = null;
            if (string.IsNullOrEmpty(message))
            {
                // The "From:" line, the line after it and an optional "Active Tier:" label come
                // first, and the whole match, those lines included, is passed on. The inline (?ms)
                // applies only from that point, so the leading lines cannot span line breaks.
                var activeTierTable = Regex.Match(ingest, @"From:.+\n.*\n(?:(?:Active Tier):\n)?(?ms)((?:.*?(?:^-{2,}?).*?$){2})");
                if (!string.IsNullOrEmpty(activeTierTable.Value))
                {
                    activeTierDataTable = IndentedTableBuilder.Build(activeTierTable.Value);
                }

                // As with the active tier, the match runs through the second dash-started line,
                // and the "Cloud Tier" label line is part of the text passed on.
                var cloudTierTable = Regex.Match(ingest, @"(?ms)(?:Cloud Tier):?\n((?:.*?(?:^-{2,}?).*?$){2})");
                if (!string.IsNullOrEmpty(cloudTierTable.Value))
                {
                    cloudTierDataTable = IndentedTableBuilder.Build(cloudTierTable.Value);
                }
            }

            var mtreeShowCompression = new MtreeShowCompression
            {
                Id = id,
                Body = ingest,
                Message = message,
                ActiveTierTable = activeTierDataTable,
                CloudTierTable = cloudTierDataTable
            };

            return mtreeShowCompression;
        }
    }
}
