/*
 * Turns the software configuration section into a SoftwareConfiguration record whose only parsed
 * block is the licence list.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.SoftwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.SoftwareConfiguration;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class SoftwareConfigurationParser : ParserBase<SoftwareConfiguration>
    {
        public SoftwareConfigurationParser(string id, string ingest):base(id, ingest)
        {
        }

        public override SoftwareConfiguration Parse()
        {
            var licenses = ParseLicenses();

            return new SoftwareConfiguration
            {
                Id = id,
                Body = ingest,
                Licenses = licenses
            };
        }
        
        private Licenses ParseLicenses()
        {
            // Data is all text after the eight-dash underline to the end of the section, so
            // anything after the licence list also goes to the sub-parser.
            var m = Regex.Match(ingest, @"(?s)(Licenses)\n-{8}\n(.+)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new LicensesParser(title, data).Parse();
        }
    }
}
