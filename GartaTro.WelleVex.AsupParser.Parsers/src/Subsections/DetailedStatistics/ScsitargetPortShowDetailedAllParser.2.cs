namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

    /// <summary>
    /// Parser of sub-section SCSI target port show detailed all
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{ScsitargetPortShowDetailedAll}" />
    public class ScsitargetPortShowDetailedAllParser : ParserBase<ScsitargetPortShowDetailedAll>
    {
        /// <inheritdoc />
        public ScsitargetPortShowDetailedAllParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override ScsitargetPortShowDetailedAll Parse()
        {
            // Output of one or two lines is taken as a message and no property blocks are parsed.
            Match message = Regex.Match(this.ingest, @"\A.*(?:\n.*)?\Z");
            List<Dictionary<string, string>> properties = null;
            if (string.IsNullOrEmpty(message.Value))
            {
                properties = this.ParsePropertiesBlocks();
            }

            return new ScsitargetPortShowDetailedAll { Id = this.id, Body = this.ingest, Message = message.Value, Properties = properties };
        }

        private List<Dictionary<string, string>> ParsePropertiesBlocks()
        {
            // A block runs from "System Address:" to the first blank or whitespace-only line; a
            // final block with no such line after it is left out.
            MatchCollection blocksMatch = Regex.Matches(this.ingest, @"(?s)System Address:.*?\n\s*\n");

            if (blocksMatch.Count == 0)
            {
                return null;
            }

            List<Dictionary<string, string>> blocks = new List<Dictionary<string, string>>();
            foreach (Match blockMatch in blocksMatch)
            {
                // The key is the text before the first colon; the value keeps any colons after it.
                Dictionary<string, string> blockSummary = KeyValueBuilder.Build(blockMatch.Value, @"(.+?):(.*)");
                blocks.Add(blockSummary);
            }

            return blocks;
        }
    }
}
