/*
 * Holds one overall quota table plus one table per tenant, keyed by the tenant string.
 */
using System.Collections.Generic;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation
{
    public class QuotaShowAll : Subsection
    {
        public DataTable Table { get; set; }
        public Dictionary<string, DataTable> Tenants { get; set; }
    }
}
