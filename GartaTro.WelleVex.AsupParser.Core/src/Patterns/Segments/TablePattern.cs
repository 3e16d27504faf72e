/*
 * Shared pieces for dash-ruled tables: the first line is the header, the text between the rules is
 * the body, and each body line is split into cells.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Segments
{
    public static class TablePattern
    {
        public const string Header                      = @"\A.*";
        /// <summary>
        /// Words joined by one space form one name and two spaces separate names, so "Size GiB
        /// Used" gives "Size GiB" and "Used".
        /// </summary>
        public const string ColumnNames                 = @"[\w*(\#]+\s?[\w%*)\#-.]+";
        public const string Body                        = @"(?ms)-{2,}$\n(.*)\n-{2,}";
        public const string Row                         = @"(?m)^(.+)$";
        public const string RowValues                   = @"([^\s]+\s?[^\s]*)";
        public const string RowValuesWithMultipleSpaces = @"((?:[^\s]+\s?)+[^\s]*)";
        public const string FootNote                    = @"(?ms)^\s?\*(.*)";
        public const string Legends                     = @"(?s)Key:\s+\n(.*)(?=\z)";
        public const string Line                        = @"(?m)^(.+)$";
        public const string HeaderAndRulesAndBody       = @"(?ms)(\A.+)((?:^(?:\s+)?-{2,}).*?$)\n(.*)(?:(?:^(?:\s+)?-{2,}).*?$)";
        public const string Rule                        = @"-[^\s]*";
    }
}
