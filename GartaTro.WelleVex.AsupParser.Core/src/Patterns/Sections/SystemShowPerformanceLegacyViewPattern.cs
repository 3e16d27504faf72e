/*
 * Parses the legacy performance view. Message catches a four-asterisk error line, Table drops
 * everything before the first blank line, and HeaderAndBody splits the first four lines from the
 * data rows. Spanner, Column, SubColumn and Unit break those header lines into labels. Row then
 * reads each data line into 37 capture groups, in column order.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class SystemShowPerformanceLegacyViewPattern
    {
        public const string Message = @"(\*{4}.+)";
        public const string Table = @"(?s)(?<=\n{2}).*";
        public const string HeaderAndBody = @"((?:.+\n?){4})((?:.+\n?)*)";
        public const string Line = @".+\n?";
        /// <summary>
        /// Group 1 holds a label framed by dashes, so "--Read--" gives "Read", and group 2 holds a
        /// bare word.
        /// </summary>
        public const string Spanner = @"-+([\w|\(|\)|\/|\s]+)-+|(\w+)";
        public const string Column = @"[^\s]+";
        public const string SubColumn = @".*?\s+";
        public const string Unit = @"[^\s]+";
        /// <summary>
        /// Row is built from the same pieces as the constants below, text for text, so editing one
        /// of them does not change Row. In order it reads the date, the time, value columns, slash
        /// pairs, integer counts, a free-text field, two bracketed percentages and eight size
        /// pairs, and the last pair may have trailing whitespace.
        /// </summary>
        public const string Row =
            @"(\d{4}\/\d{1,2}\/\d{1,2})\s{1,}" +
            @"(\d{2}:\d{2}:\d{2})\s{1,}" +
            @"((?:\d+\.\d+%?)|-%?)\s{1,}" +
            @"((?:\d+\.\d+%?)|-%?)\s{1,}" +
            @"((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}" +
            @"((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}" +
            @"((?:\d+|-)%?)\s{1,}" +
            @"((?:\d+\.\d+%?)|-%?)\s{1,}" +
            @"((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}" +
            @"((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}" +
            @"((?:\d+\.\d+%?)|-%?)\s{1,}" +
            @"((?:\d+\.\d+%?)|-%?)\s{1,}" +
            @"((?:\d+|-)%?)\s{1,}" +
            @"((?:\d+|-)%?)\s{1,}" +
            @"((?:\d+|-)%?)\s{1,}" +
            @"((?:\d+|-)%?)\s{1,}" +
            @"((?:\d+|-)%?)\s{1,}" +
            @"(\d+\/)\s{0,}(\d+\/)\s{0,}(\d+\/)\s{0,}(\d+\/)\s{0,}(\d+\/)\s{0,}" +
            @"((?:\d+|-)%?)\s{1,}" +
            @"(\d+\/\s?\d+)\s{1,}" +
            @"(.+)\s{1,}" +
            @"((?:\d+|-)%\/\s{0,}(?:\d*|-)%\[.*])\s{1,}" +
            @"((?:\d+|-)%\[.*])\s{1,}" +
            @"((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}" +
            @"((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})" +
            @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})?"
            ;
        public const string Date = @"(\d{4}\/\d{1,2}\/\d{1,2})\s{1,}";
        public const string Time = @"(\d{2}:\d{2}:\d{2})\s{1,}";
        /// <summary>
        /// Matches "12.34", "5.0%", "-" or "-%".
        /// </summary>
        public const string Value = @"((?:\d+\.\d+%?)|-%?)\s{1,}";
        /// <summary>
        /// Matches a slash pair such as "1.25/ 3.50" or "-/-".
        /// </summary>
        public const string DecimalAndSlash = @"((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}";
        public const string ValueAndPercentage = @"((?:\d+|-)%?)\s{1,}";
        public const string SingleIntegerAndSlash = @"(\d+\/)\s{0,}";
        public const string DoubleIntegerAndSlash = @"(\d+\/\s?\d+)\s{1,}";
        /// <summary>
        /// Greedy, but it backtracks and gives back just enough text for the fields that follow it
        /// in Row.
        /// </summary>
        public const string Text = @"(.+)\s{1,}";
        public const string ValueBracket = @"((?:\d+|-)%\/\s{0,}(?:\d*|-)%\[.*])\s{1,}";
        public const string PercentageBracket = @"((?:\d+|-)%\[.*])\s{1,}";
        public const string Size = @"(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})";
    }
}
