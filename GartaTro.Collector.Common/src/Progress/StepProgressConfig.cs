/*
 * Flags that the step progress handlers read to decide which reports to log and which to drop.
 * Flags without an initialiser start as false, so duplicate-percentage, out-of-sequence and
 * per-report logging are off by default.
 */
namespace GartaTro.Collector.Common.Progress
{
	public class StepProgressConfig
	{
		public bool LoggingEnabled { get; set; } = true;
		public bool LogInnerProgressAfterCompletionError { get; set; } = true;
		public bool LogStepsOverflowError { get; set; } = true;
		public bool IgnoreDuplicateProgressReport { get; set; } = true;
		public bool LogDuplicateProgressReport { get; set; }
		public bool LogOutOfSequenceProgressReport { get; set; }
		public bool LogDuplicatePctProgressReport { get; set; }
		public bool ReportProgress { get; set; }

		public bool LogNextStep { get; set; } = true;

		public bool IgnoreOutOfSequenceProgressReport { get; set; } = true;
	}
}
