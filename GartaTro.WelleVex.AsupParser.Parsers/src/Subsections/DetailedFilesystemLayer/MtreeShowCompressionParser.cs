/*
 * Pulls compression tables for the active and cloud tiers out of one section, unless a line
 * starting with four asterisks is present. That line becomes the message and no table parsing is
 * done. Each tier block is found by regex and handed whole to IndentedTableBuilder, and a tier
 * whose block is not found stays null.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedFilesystemLayer
{
    using DetailedFilesystemLayer = GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedFilesystemLayer;

    public class MtreeShowCompressionParser : ParserBase<DetailedFilesystemLayer.MtreeShowCompression>
    {
        public MtreeShowCompressionParser(string id, string ingest) : base(id, ingest) { }

        public override DetailedFilesystemLayer.MtreeShowCompression Parse()
        {
            // Group 1 is empty when there is no four-asterisk line, so on the normal path Message
            // is an empty string rather than null.
            var message = Regex.Match(ingest, @"(\*{4}\s.+)").Groups[1].Value;
            DataTable activeTierTable = null;
            DataTable cloudTierTable = null;

            if (string.IsNullOrEmpty(message))
            {
                // Needs a From: line, one more line and an optional Active Tier: label, then runs
                // through two lines that start with two or more dashes. The whole match, including
                // those label lines, goes to the builder.
                var activeMatch = Regex.Match(ingest, "From:.+\n.*\n(?:(?:Active Tier):\n)?(?ms)((?:.*?(?:^-{2,}?).*?$){2})");
                if (!string.IsNullOrEmpty(activeMatch.Value))
                {
                    activeTierTable = IndentedTableBuilder.Build(activeMatch.Value);
                }

                // The colon after Cloud Tier is optional, and the label line is part of the text
                // passed on.
                var cloudMatch = Regex.Match(ingest, @"(?ms)(?:Cloud Tier):?\n((?:.*?(?:^-{2,}?).*?$){2})");
                if (!string.IsNullOrEmpty(cloudMatch.Value))
                {
                    cloudTierTable = IndentedTableBuilder.Build(cloudMatch.Value);
                }
            }

            return new DetailedFilesystemLayer.MtreeShowCompression
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                ActiveTierTable = activeTierTable,
                CloudTierTable = cloudTierTable
            };
        }
    }
}
