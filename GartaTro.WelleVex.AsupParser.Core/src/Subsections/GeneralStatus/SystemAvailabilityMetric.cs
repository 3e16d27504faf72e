/*
 * Keeps the start point and four availability figures as raw strings. Two figures cover the system
 * and two the filesystem, each with and without controlled downtime.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class SystemAvailabilityMetric : Subsection
    {
        public string Since { get; set; }
        public string SystemAvailability { get; set; }
        public string SystemAvailabilityExcludingControlledDowntime { get; set; }
        public string FilesystemAvailabilityExcludingControlledDowntime { get; set; }
        public string FilesystemAvailability { get; set; }
    }
}
