/*
 * Reads the server usage section into a ServerUsage record with active tier, cloud tier, total,
 * per-unit cloud tier usage and compression blocks. Each helper searches the whole text on its
 * own. The unit-wise helper also copies the text into a static property.
 */
using System;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class ServerUsageParser : ParserBase<ServerUsage>
    {
        /// <summary>
        /// Static, so one value is shared by the whole process, set by whichever instance last ran
        /// Parse.
        /// </summary>
        public static string ServerUsageBody { get; set; }

        public ServerUsageParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override ServerUsage Parse()
        {
            var activeTier = ParseActiveTier();
            var cloudTier = ParseCloudTier();
            var total = ParseTotal();
            var cloudTierUnitWiseSpaceUsage = ParseCloudTierUnitWiseSpaceUsage();
            var filesysCompression = ParseFilesysCompression();

            return new ServerUsage
            {
                Id = id,
                Body = ingest,
                ActiveTier = activeTier,
                CloudTier = cloudTier,
                Total = total,
                CloudTierUnitWiseSpaceUsage = cloudTierUnitWiseSpaceUsage,
                FileSysCompression = filesysCompression
            };
        }

        private FilesysCompression ParseFilesysCompression()
        {
            // The greedy title runs from the first Filesys to the last 19-dash underline followed
            // by whitespace. \s+ then skips the line break and any blank lines, and data runs to
            // the end of the section.
            var m = Regex.Match(ingest, @"(?s)(Filesys.+)\n-{19}\s+(.*)(?=\Z)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new FilesysCompressionParser(title, data).Parse();
        }

        private ActiveTier ParseActiveTier()
        {
            // The title ends at the first colon that closes a line and leaves the colon out. The
            // lookahead stops data before the first blank line without consuming it.
            var m = Regex.Match(ingest, @"(?s)(Active.+?):\n(.*?)(?=\n{2})");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new ActiveTierParser(title, data).Parse();
        }

        private CloudTier ParseCloudTier()
        {
            // Requires a line break right after Cloud Tier, so the unit-wise usage heading, which
            // continues on the same line, never matches here.
            var m = Regex.Match(ingest, @"(?s)(Cloud Tier)\n(.*?)(?=\n{2})");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new CloudTierParser(title, data).Parse();
        }

        private Total ParseTotal()
        {
            // The 5000 ms limit makes a slow match throw RegexMatchTimeoutException.
            var m = Regex.Match(ingest, @"(?s)(Total:)\n(.*?)(?=\n{2})", RegexOptions.None, TimeSpan.FromMilliseconds(5000));
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new TotalParser(title, data).Parse();
        }

        private CloudTierUnitWiseSpaceUsage ParseCloudTierUnitWiseSpaceUsage()
        {
            ServerUsageBody = ingest;
            var m = Regex.Match(ingest, @"(?s)(Cloud Tier unit-wise space usage)\n(.*?)(?=\n{2})");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new CloudTierUnitWiseSpaceUsageParser(title, data).Parse();
        }
    }
}
