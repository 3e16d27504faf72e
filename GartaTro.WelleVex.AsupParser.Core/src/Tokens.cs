/*
 * Holds the raw split of the input: the header text plus untyped Sections, each with its Id and
 * Body.
 */
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Core
{
    public class Tokens
    {
        public string Header { get; set; }
        public List<Section> Sections { get; set; }
    }
}
