/*
 * Reads five availability figures, each as the trimmed text after its label. Any label that is not
 * found gives an empty string.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using System;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class SystemAvailabilityMetricParser : ParserBase<SystemAvailabilityMetric>
    {
        public SystemAvailabilityMetricParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override SystemAvailabilityMetric Parse()
        {
            // \s* can cross a newline, so a label at the end of a line takes its value from the
            // next line. Trim removes a trailing \r that (.*) may keep.
            var since = Regex.Match(ingest, @"Since\s*(.*)").Groups[1];
            // The lookahead skips "System availability excluding…" so that this field gets the
            // plain line. The match is case-sensitive, so "Filesystem availability" never matches
            // here.
            var systemAvailability = Regex.Match(ingest, @"System availability(?!\s+excluding)\s*(.*)", RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Groups[1];
            var systemAvailabilityExcludingControlledDowntime = Regex.Match(ingest, @"System availability excluding controlled downtime\s*(.*)", RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Groups[1];
            var filesystemAvailabilityExcludingControlledDowntime = Regex.Match(ingest, @"Filesystem availability excluding controlled downtime\s*(.*)").Groups[1];
            // Requiring a number right after the label skips the "excluding controlled downtime"
            // line, because "e" is not a digit. For example, "Filesystem availability 99.5%" gives
            // "99.5%".
            var filesystemAvailability = Regex.Match(ingest, @"Filesystem availability\s*(\d+(\.\d+)?%)", RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Groups[1];

            return new SystemAvailabilityMetric()
            {
                Id = id,
                Body = ingest,
                Since = since.Value.Trim(),
                SystemAvailability = systemAvailability.Value.Trim(),
                SystemAvailabilityExcludingControlledDowntime = systemAvailabilityExcludingControlledDowntime.Value.Trim(),
                FilesystemAvailabilityExcludingControlledDowntime = filesystemAvailabilityExcludingControlledDowntime.Value.Trim(),
                FilesystemAvailability = filesystemAvailability.Value.Trim(),
            };
        }
    }
}
