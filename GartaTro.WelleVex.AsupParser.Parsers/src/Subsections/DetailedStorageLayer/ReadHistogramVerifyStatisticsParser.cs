/*
 * Pulls one option token out of the dg0 block of the raw text and returns it, with the id and the
 * unchanged text, in a ReadHistogramVerifyStatistics.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer;
using System;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStorageLayer
{
    public class ReadHistogramVerifyStatisticsParser : ParserBase<ReadHistogramVerifyStatistics>
    {
        public ReadHistogramVerifyStatisticsParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override ReadHistogramVerifyStatistics Parse()
        {
            var options = GetOptions();

            return new ReadHistogramVerifyStatistics
            {
                Id = id,
                Body = ingest,
                Options = options
            };
        }

        public string GetOptions()
        {
            // The lazy match, with Singleline, runs across lines from "DG:dg0" up to but not
            // including the first whole word "Array". If no "Array" follows, nothing matches and
            // null is returned. A match that runs past the five-second limit throws
            // RegexMatchTimeoutException.
            var dgMatch = Regex.Match(ingest,
                @"DG:dg0.*?(?=\bArray\b)",
                RegexOptions.Singleline, TimeSpan.FromMilliseconds(5000));

            if (!dgMatch.Success) return null;

            // Takes the first run of non-whitespace that comes straight after "Options:", so
            // "Options:a,b c" yields "a,b".
            var optionsMatch = Regex.Match(dgMatch.Value,
                @"Options:([^\s]+)",
                RegexOptions.None, TimeSpan.FromMilliseconds(5000));

            return optionsMatch.Success ? optionsMatch.Groups[1].Value : null;

        }

    }
}
