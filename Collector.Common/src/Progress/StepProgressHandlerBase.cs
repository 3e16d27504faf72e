/*
 * Splits 0–100% into equal slices, one per step, and maps each step's inner progress into its
 * slice. NextStep moves to the next slice, reports its start and returns a StepProgress whose
 * adapters call back into InnerProgressReport with their step number. Complete jumps to 100%.
 * Subclasses decide, through Report, how a message and an overall percentage are filtered and
 * delivered.
 */
using System;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Trace;

namespace Collector.Common.Progress
{
    public abstract class StepProgressHandlerBase : RuntimeObjectBase, IStepProgressHandler
    {
        /// <summary>
        /// This stays false until the first NextStep, so the first call stays on step 0 instead of
        /// advancing to step 1.
        /// </summary>
        private bool _hasReported;
        private string _stepMessage;

        public abstract string LastMessageReported { get; }
        public abstract double LastPercentageReported { get; }

        protected abstract void Report( string message, double percentComplete );

        public StepProgressConfig Config { get; }

        public int Steps { get; private set; }
        public int CurrentStep { get; private set; }

        public double StepSlice => 100.0 / Steps;

        protected ITrace Trace { get; }

        private readonly object _concurrencyLock = new object();

        protected StepProgressHandlerBase(int steps, ITrace debugProgressLogger) : base("Progress", null)
        {
            Config = new StepProgressConfig();
            // A zero or negative step count becomes 1, which keeps StepSlice finite.
            Steps = steps > 0 ? steps : 1;
            Trace = !Config.LoggingEnabled? new VoidLogger() : new ContextLogger( debugProgressLogger,InstanceId);
        }

        private string ConcatProgressMsg(string prefix, string message)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return message ?? "";
            }

            if (string.IsNullOrEmpty(message))
            {
                return prefix;
            }

            return prefix + ": " + message;
        }

        private double NormalizeInnerPercentage(double inPercentage)
        {
            if (Steps == 1)
            {
                return inPercentage; // no need to interpolate
            }

            // Keeps inner progress within 1%–99% of the slice. Example: 4 steps give a 25% slice,
            // so in step 2 the margins are 50.25 and 74.75, and inner 50% maps to 24.5 * 0.5 +
            // 50.25 = 62.5. A NaN inner percentage stays NaN through this arithmetic.
            var lowerInterMargin = (CurrentStep * StepSlice) + (StepSlice * 0.01);
            var upperInterMargin = (CurrentStep * StepSlice) + (StepSlice * 0.99);

            if (inPercentage <= 0)
            {
                return lowerInterMargin;
            }

            if (inPercentage >= 100)
            {
                return upperInterMargin; // don't reach 100% before completion.
            }

            return ((upperInterMargin - lowerInterMargin) * inPercentage) / 100 + lowerInterMargin;
        }

        private void InnerProgressReport(IProgressDetails innerProgress, int refStep)
        {
            // Reports from a StepProgress of an earlier step, and any that arrive after Complete,
            // are dropped.
            if (refStep != CurrentStep)
            {
                return;
            }
            Report(ConcatProgressMsg(_stepMessage, innerProgress.Message), NormalizeInnerPercentage(innerProgress.ProgressPercentage));
        }

        public IProgress<IProgressDetails> NextStepProgress( string prefixMessage ) => NextStep(prefixMessage).ToProgress();
        public IProgress<IProgressDetails> NextStepProgress() => NextStep().ToProgress();

        public IProgress<double> NextStepProgressDouble(string message) => NextStep(message).ToProgressDouble();
        public IProgress<double> NextStepProgressDouble() => NextStep().ToProgressDouble();

        public StepProgress NextStep(string message)
        {
            int step;
            double startPercentage;
            lock( _concurrencyLock ) { 
                if (_hasReported)
                {
                    CurrentStep++;
                }
                else
                {
                    _hasReported = true;
                }

                if (Config.LogNextStep && !string.IsNullOrEmpty(message))
                {
                    Trace.Debug("Next step " + message);
                }

                // Calling NextStep more often than planned grows Steps instead of failing, which
                // shrinks the slice for later steps. Example: with 2 steps, a third call gives 3
                // steps and starts at 66.67%. A subclass that ignores backward reports drops that
                // start if step 1 already reached 99.5%.
                if (CurrentStep >= Steps)
                {
                    if (Config.LogStepsOverflowError)
                    {
                        Trace?.Debug($"[{InstanceId}] Steps Overflow {CurrentStep}/{Steps}. Resetting Steps");
                    }

                    Steps = CurrentStep + 1;
                }

                _stepMessage = message;
                step = CurrentStep;
                startPercentage = step * StepSlice;
            }
            // This is reported at the start of the slice, outside the lock. The step and its
            // start percentage are taken inside the lock.
            Report(message, startPercentage);
            return new StepProgress(InnerProgressReport, step);
        }

        /// <summary>
        /// Reuses the previous step's message as the prefix for the new step.
        /// </summary>
        public StepProgress NextStep()
        {
            return NextStep(_stepMessage);
        }

        public void Complete( string message )
        {
            // Setting CurrentStep to Steps makes every outstanding StepProgress stale, so later
            // inner reports are ignored.
            CurrentStep = Steps;
            Report(message, 100);
        }

        public void Complete()
        {
            Complete("");
        }
    }
}
