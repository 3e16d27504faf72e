using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that understands the flesh and bones
    /// of a `ServerUsage` section from an ASUP file
    /// </summary>
    public class ServerUsageParser : ParserBase<ServerUsage>
    {
        /// <summary>
        /// Constructs an instance for an ASUP
        ///  `ServerUsage` section
        /// </summary>
        /// <param name="id">Section ID</param>
        /// <param name="ingest">Section of string to parse</param>
        public ServerUsageParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        ///  Retrieves a provider `ServerUsage` model
        ///  that's been filled with settings and values
        ///  from the ASUP contents.
        /// </summary>
        /// <returns>`ServerUsage`</returns>
        public override ServerUsage Parse()
        {
            var activeTier = ParseActiveTier();
            var cloudTier = ParseCloudTier();
            var filesysCompression = ParseFilesysCompression();

            return new ServerUsage {
                Id = id,
                Body = ingest,
                ActiveTier = activeTier,
                CloudTier = cloudTier,
                FileSysCompression = filesysCompression
            };
        }

        private FilesysCompression ParseFilesysCompression()
        {
            // The greedy title ends at the last line followed by 19 dashes; whitespace after the
            // dashes is skipped and the body runs to the end of the ingest.
            var match = Regex.Match(ingest, @"(?s)(Filesys.+)\n-{19}\s+(.*)(?=\Z)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var filesysCompression = new FilesysCompressionParser(title, items).Parse();

            return filesysCompression;
        }

        private ActiveTier ParseActiveTier()
        {
            // The title is text from "Active" up to the first colon followed by a newline, the
            // colon itself excluded; the body stops just before the first blank line, which the
            // lookahead does not consume.
            var match = Regex.Match(ingest, @"(?s)(Active.+?):\n(.*?)(?=\n{2})");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var activeTier = new ActiveTierParser(title, items).Parse();

            return activeTier;
        }

        private CloudTier ParseCloudTier()
        {
            // Unlike Active Tier, the title has no colon and the body starts right on the next
            // line.
            var match = Regex.Match(ingest, @"(?s)(Cloud Tier)\n(.*?)(?=\n{2})");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var cloudTier = new CloudTierParser(title, items).Parse();

            return cloudTier;
        }
    }
}
