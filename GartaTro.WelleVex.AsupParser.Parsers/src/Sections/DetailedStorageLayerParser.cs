/*
 * Pulls two blocks, the full storage listing and the read histogram statistics, out of the
 * detailed storage layer section. It wraps their sub-parser results with the section id and raw
 * text. Each block is bounded by the heading of the block that follows it, not by a blank line.
 */
using System;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStorageLayer;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DetailedStorageLayerParser: ParserBase<DetailedStorageLayer>
    {
        public DetailedStorageLayerParser(string id, string ingest) : base(id, ingest)
        {
        }


        public override DetailedStorageLayer Parse()
        {
            var storageShow = ParseStorageShowAll();
            var readHistogram = ParseReadHistogram();

            return new DetailedStorageLayer
            {
                Id = id,
                Body = ingest,
                StorageShowAll = storageShow,
                ReadHistogramVerifyStatistics = readHistogram
            };
        }

        private StorageShowAll ParseStorageShowAll()
        {
            // Without singleline mode, each repetition takes a line break plus an optional line.
            // Data therefore starts with a newline and may hold blank lines. The match must end
            // just before a line that begins with Disk Show State.
            var m = Regex.Match(ingest, @"(?m)^(Storage Show All)((?:\n(?:.+)?)+)$(?=\nDisk Show State)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new StorageShowAllParser(title, data).Parse();
        }

        private ReadHistogramVerifyStatistics ParseReadHistogram()
        {
            // The 5000 ms limit makes a slow match throw RegexMatchTimeoutException instead of
            // running on.
            var m = Regex.Match(ingest, @"(?m)^(Read Histogram and Verify Statistics)((?:\n(?:.+)?)+)$(?=\nDisk Show SCSI STATS)", RegexOptions.None, TimeSpan.FromMilliseconds(5000));
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new ReadHistogramVerifyStatisticsParser(title, data).Parse();
        }
    }
}
