/*
 * Wraps the license subsection in a Section.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.SoftwareConfiguration;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class SoftwareConfiguration : Section
    {
        public Licenses Licenses { get; set; }
    }
}
