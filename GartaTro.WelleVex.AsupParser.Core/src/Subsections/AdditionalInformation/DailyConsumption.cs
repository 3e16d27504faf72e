/*
 * Holds the daily consumption block as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation
{
    public class DailyConsumption : Subsection
    {
        public DataTable Table { get; set; }
    }
}
