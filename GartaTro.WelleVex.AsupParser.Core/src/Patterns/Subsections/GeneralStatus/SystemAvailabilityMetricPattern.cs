/*
 * Each pattern takes the text after its label, through to the end of the line.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class SystemAvailabilityMetricPattern
    {
        public const string Since  = @"Since\s*(.*)";
        public const string SystemAvailability = @"System availability(?!\s+excluding)\s*(.*)";
        public const string SystemAvailabilityExcludingControlledDowntime = @"System availability excluding controlled downtime\s*(.*)";
        public const string FilesystemAvailabilityExcludingControlledDowntime = @"Filesystem availability excluding controlled downtime\s*(.*)";
        /// <summary>
        /// A percentage must follow the label directly, so the excluding-controlled-downtime line
        /// cannot match. For example, "99.5%" gives ".5" in group 2.
        /// </summary>
        public const string FilesystemAvailability = @"Filesystem availability\s*(\d+(\.\d+)?%)";
    }
}
