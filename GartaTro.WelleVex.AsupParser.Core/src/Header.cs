/*
 * Uses a list rather than a dictionary, so duplicate keys and their order are kept.
 */
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Core
{
    public class Header
    {
        public List<KeyValuePair<string, string>> Properties { get; set; }
    }
}
