/*
 * Reads SCSI target port details either as a short message or as one key/value dictionary per port
 * block. Parse treats output of at most two lines as a message. Otherwise, ParsePropertiesBlocks
 * cuts the text into blocks that start at "System Address:" and hands each block to
 * KeyValueBuilder.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class ScsitargetPortShowDetailedAllParser : ParserBase<ScsitargetPortShowDetailedAll>
    {
        public ScsitargetPortShowDetailedAllParser(string id, string ingest) : base(id, ingest) { }

        public override ScsitargetPortShowDetailedAll Parse()
        {
            
            // Matches only an ingest of one or two lines. An empty value means there is a full
            // listing to parse.
            var message = Regex.Match(Ingest, @"\A.*(?:\n.*)?\Z");
            List<Dictionary<string, string>> propertiesKeyPairs = null;
            
            if (string.IsNullOrEmpty(message.Value))
            {
                propertiesKeyPairs = ParsePropertiesBlocks();
            }

            return new ScsitargetPortShowDetailedAll
            {
                Id = Id,
                Body = Ingest,
                Message = message.Value,
                Properties = propertiesKeyPairs,
            };
        }

        private List<Dictionary<string, string>> ParsePropertiesBlocks()
        {
            // A block ends at the first blank or whitespace-only line. A last block with no such
            // line after it is not captured.
            MatchCollection blocks = Regex.Matches(Ingest, @"(?s)System Address:.*?\n\s*\n");

            if (blocks.Count == 0)
            {
                return null;
            }

            var blockList = new List<Dictionary<string, string>>();

            foreach (Match block in blocks)
            {
                // The key group stops at the first colon, and the value group takes the rest of
                // that line.
                Dictionary<string, string> blockDictionary = KeyValueBuilder.Build(block.Value, @"(.+?):(.*)");
                blockList.Add(blockDictionary);
            }

            return blockList;
        }
    }
}
