/*
 * One inner zip of a performance archive, known by its name "<SymId>_<start>_<end>.zip": a 12-digit
 * id and two yyyyMMddHHmm times (e.g. 000197900123_202401010000_202401020000.zip). Other names are
 * not Valid. LocalZip holds the extracted copy once the performance query has taken it out.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using GartaTro.Collector.Next.Manifest;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxFileInfo
    {
        public PowerMaxFileInfo(string name)
        {
            FileName = name;
            var m = Regex.Match(name ?? string.Empty, @"^(\d{12})_(\d{12})_(\d{12})\.zip$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(5));
            if (m.Success
                && DateTime.TryParseExact(m.Groups[2].Value, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start)
                && DateTime.TryParseExact(m.Groups[3].Value, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var end))
            {
                Sid = m.Groups[1].Value;
                Start = start;
                End = end;
                Valid = true;
            }
        }

        public bool Valid { get; }
        public string Sid { get; }
        public DateTime Start { get; }
        public DateTime End { get; }
        public string FileName { get; }
        public TempFile LocalZip { get; set; }
    }
}
