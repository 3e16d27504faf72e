/*
 * Keeps key=value pairs in a dictionary, so each key holds only one value. Also keeps a note
 * string and the disk-check subsection.
 */
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class GeneralInfo : Section
    {
        public Dictionary<string, string> Properties { get; set; }
        public string FileSystemNote { get; set; }
        public Subsections.GeneralInfo.ProactiveDiskCheck ProactiveDiskCheck { get; set; }
    }
}
