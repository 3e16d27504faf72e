/*
 * Group 1 is the first digit-led line, and the later inline singleline mode lets group 2 take the
 * rest.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStatistics
{
    public static class FilesystemCleaningConfigurationPattern
    {
        public const string ThrottleAndFileSystemCleaningSchedule   = @"([\d]+.*\n)(?s)(.*[^\s])?";
    }
}
