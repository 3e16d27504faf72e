/*
 * Switches that control what a step progress handler logs and which reports it drops. Each handler
 * creates its own instance with these defaults. LoggingEnabled is read only once, when the handler
 * constructor picks its logger, so changing it later has no effect.
 */
namespace Collector.Common.Progress
{
    public class StepProgressConfig
    {
        public bool LoggingEnabled { get; set; } = true;
        public bool LogInnerProgressAfterCompletionError { get; set; } = true;
        public bool LogStepsOverflowError { get; set; } = true;
        public bool LogDuplicateProgressReport { get; set; }
        public bool IgnoreDuplicateProgressReport { get; set; } = true;
        public bool LogNextStep { get; set; } = true;
        public bool LogOutOfSequenceProgressReport { get; set; }
        public bool IgnoreOutOfSequenceProgressReport { get; set; } = true;
        public bool LogDuplicatePctProgressReport { get; set; }
        /// <summary>
        /// When true, each accepted report is also written to the handler's debug trace.
        /// </summary>
        public bool ReportProgress { get; set; } = false;
    }
}
