/*
 * Wraps the registry check's key/value properties.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.Registry;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class Registry : Section
    {
        public RegistryCheck RegistryCheck { get; set; }
    }
}
