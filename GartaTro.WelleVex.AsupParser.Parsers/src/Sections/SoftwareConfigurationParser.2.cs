using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.SoftwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.SoftwareConfiguration;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that understands the flesh and bones
    /// of a `SoftwareConfiguration` section from an ASUP file
    /// </summary>
    public class SoftwareConfigurationParser : ParserBase<SoftwareConfiguration>
    {
        /// <summary>
        /// Constructs an instance for an ASUP  `SoftwareConfiguration` section
        /// </summary>
        /// <param name="id">Section ID</param>
        /// <param name="ingest">Section of string to parse</param>
        public SoftwareConfigurationParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        ///  Retrieves a provider `SoftwareConfiguration` model
        ///  that's been filled with settings and values
        ///  from the ASUP contents.
        /// </summary>
        /// <returns>`SoftwareConfiguration`</returns>
        public override SoftwareConfiguration Parse()
        {
            var licenses = ParseLicenses();

            return new SoftwareConfiguration {
                Id = id,
                Body = ingest,
                Licenses = licenses
            };
        }

        private Licenses ParseLicenses()
        {
            // The 8 dashes match "Licenses"; the body takes the rest of the ingest.
            var match = Regex.Match(ingest, @"(?s)(Licenses)\n-{8}\n(.+)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var licenses = new LicensesParser(title, items).Parse();

            return licenses;
        }
    }
}
