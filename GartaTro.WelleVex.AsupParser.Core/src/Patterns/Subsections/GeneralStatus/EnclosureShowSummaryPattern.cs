/*
 * A greedy capture up to the last enclosures-present count line, which is left out.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class EnclosureShowSummaryPattern
    {
        public const string TableBody = @"(?s)(.*)(?<!\d)(?:\d+\senclosures\spresent)";
    }
}
