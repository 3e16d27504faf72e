/*
 * MtreeTable takes the Mtree block that opens the input, up to Tenant or Note. Tenants yields one
 * match per Tenant-unit, with the name in group 1 and the block in group 2.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.AdditionalInformation
{
    public static class QuotaShowAllPattern
    {
        public const string Message = @"(\*{4}.+)";
        public const string MtreeTable = @"(?s)^Mtree.+?(?:(?=Tenant)|(?=Note))";
        public const string Tenants = @"(?ms)Tenant-unit: (.+?)\n(.+?)(?:(?=Tenant-unit)|(?=Note))";
    }
}
