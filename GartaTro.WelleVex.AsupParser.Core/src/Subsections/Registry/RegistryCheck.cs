/*
 * Holds the registry check's properties in a dictionary, one value per key.
 */
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.Registry
{
    public class RegistryCheck : Subsection
    {
        public Dictionary<string, string> Properties { get; set; }
    }
}
