/*
 * Holds a message and a table directly, without any subsections.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class SystemShowPerformanceLegacyView : Section
    {
        public string Message { get; set; }
        public DataTable Table { get; set; }
    }
}
