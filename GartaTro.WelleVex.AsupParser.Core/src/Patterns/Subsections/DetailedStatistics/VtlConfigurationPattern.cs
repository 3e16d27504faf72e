/*
 * Matches the literal text reporting that no libraries were found.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStatistics
{
    public static class VtlConfigurationPattern
    {
        public const string Message = @"no libraries found";
    }
}
