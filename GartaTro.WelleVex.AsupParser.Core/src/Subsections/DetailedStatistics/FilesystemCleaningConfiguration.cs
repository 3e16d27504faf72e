/*
 * Holds the throttle percentage and the cleaning schedule as raw strings.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class FilesystemCleaningConfiguration : Subsection
    {
        public string ThrottlePercentage { get; set; }
        public string FileSystemCleaningSchedule { get; set; }
    }
}
