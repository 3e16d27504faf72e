/*
 * Splits the distribution output by tier, into TOTAL, ACTIVE TIER and each CLOUD TIER, then
 * separates a table's spanner, header and body lines and its rows.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStatistics
{
    public static class FileDistributionPattern
    {
        /// <summary>
        /// Group 2 holds the text between TOTAL and ACTIVE TIER. When no ACTIVE TIER heading
        /// follows, the second branch puts all text after TOTAL in group 4.
        /// </summary>
        public const string Total           = @"(?ms)(TOTAL :\n(.*?)(?:ACTIVE TIER :\n))|(TOTAL :\n(.*))";
        public const string ActiveTier      = @"(?ms)(TOTAL :\n(?:.*?)(?:ACTIVE TIER :\n)(.*?)(?:CLOUD|\z))|(TOTAL :\n(.*))";        
        /// <summary>
        /// Group 2 runs through the sixth dashed line that starts with whitespace.
        /// </summary>
        public const string CloudTier       = @"(?ms)CLOUD TIER (.+?):\n((?:.*?(?:^\s+-{2,}).*?$){6})";
        public const string Table           = @"(?ms)(.*)(?<=\n{2})(.*)";                
        public const string Header          = @"(.*)\n(.*)\n(.*)";
        public const string Spanner         = @"-+([\w|\(|\)|\/|\s]+)-+|(\w+)";
        public const string SpannersLine    = @"-{2,}";
        public const string Columns         = @"[^\s]+";
        public const string BodyMatch       = @"(?ms)(?:.*)-{2,}\n(.*)-{2,}";
        public const string Body            = @"(?ms)(\d.*?)\s{3}-{2,}";
        public const string Row             = TablePattern.Row;    
        public const string RowValues       = TablePattern.RowValuesWithMultipleSpaces;
    }
}
