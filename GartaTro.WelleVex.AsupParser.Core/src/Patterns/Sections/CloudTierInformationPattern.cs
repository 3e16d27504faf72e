/*
 * Each pattern captures the title in group 1 and skips the rest of that line. It then captures the
 * body in group 2, up to the first two consecutive newlines.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class CloudTierInformationPattern
    {
        public const string CloudCleaningConfiguration = @"(?s)(Cloud Cleaning Configuration)(?:.+?\n)(.+?)\n{2}";
        public const string CloudDataMovementConfiguration = @"(?s)(Cloud Data-Movement Configuration)(?:.+?\n)(.+?)\n{2}";
        public const string CLoudUnitList = @"(?s)(Cloud Unit List)(?:.+?\n)(.+?)\n{2}";
    }
}
