/*
 * Silent provider for targets read from a file. It ignores every event except completion, counts
 * completions down from the given number of targets, and starts collection once all of them have
 * completed.
 */
using DotNetPLog;

namespace SeltaRio.Helper
{
    public sealed class FileConnectionProvider : ConnectionProviderBase
    {
        #region constructors

        public FileConnectionProvider(int targets)
        {
            TargetCount = targets;
        }
        #endregion

        public override void ConnectionToTargetStarted(Target target) { }

        public override void ConnectionToTargetCancelled(Target target) { }

        public override void ConnectionToTargetCancelled(string targetDisplayName) { }

        public override void ConnectionToTargetComplete(Target target)
        {
            base.ConnectionToTargetComplete(target);

            // Fires exactly when the count reaches zero, for example on the third completion with
            // 3 targets. Failures and cancellations do not decrement the count, so collection
            // starts only after that many completions.
            if (TargetCount == 0)
            {
                AppRunner.BeginCollection();
            }
        }

        public override void ConnectionToTargetFailed(Target target) { }

        public override void SetTargetCommunicationError(Target target, string title, string body) { }

        public override void UpdateTargetConnectionProgress(Target target, string display, int progressPercent) { }
    }
}
