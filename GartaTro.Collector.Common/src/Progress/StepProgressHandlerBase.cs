/*
 * Splits overall progress into equal step slices and maps both step changes and the inner progress
 * of the current step onto a 0 to 100 scale. Each NextStep call advances the step under a lock,
 * reports the step's starting percentage and returns a StepProgress whose IProgress feeds back
 * into InnerProgressReport, which rescales inner percentages into the current slice. Subclasses
 * supply Report and decide how values reach the caller; StepProgressHandlerDouble forwards plain
 * percentages and drops any that do not rise.
 */
using System;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace GartaTro.Collector.Common.Progress
{
	public abstract class StepProgressHandlerBase : RuntimeObjectBase, IStepProgressHandler
	{
		/// <summary>
		/// False until the first NextStep, so that call stays on step 0 instead of advancing to 1.
		/// </summary>
		bool _hasReported;
        string _stepMessage;

        public abstract string LastMessageReported { get; }

        public abstract double LastPercentageReported { get; }

        protected abstract void Report(string message, double percentComplete);

        public StepProgressConfig Config { get; }
        public int Steps { get; private set; }
        public int CurrentStep { get; private set; }
        /// <summary>
        /// Width of one step on the 0 to 100 scale, e.g. 4 steps give 25.
        /// </summary>
        public double StepSlice => 100.0 / Steps;

        readonly object _concurrencyLock = new object();

        protected ITrace Trace { get; }


        protected StepProgressHandlerBase(int steps, ITrace debugProgressLogger) : base( "Progress")
        {
            Config = new StepProgressConfig();
            // Steps is kept at least 1, so StepSlice stays finite.
            Steps = steps > 0 ? steps : 1;

            Trace = !Config.LoggingEnabled
                ? new VoidLogger()
                : (ITrace)new ContextLogger(debugProgressLogger, InstanceId);
		}

        /// <summary>
        /// Joins step prefix and inner message with a colon, e.g. "Load" and "file 2" give "Load:
        /// file 2"; an empty part yields the other one, and two empty parts yield an empty string.
        /// </summary>
        private string ConcatProgressMsg(string prefix, string message)
        {
            if (string.IsNullOrEmpty(prefix)) return message ?? "";
            if (string.IsNullOrEmpty(message)) return prefix;
            return prefix + ": " + message;
        }

        /// <summary>
        /// Maps an inner 0 to 100 value into 1% to 99% of the current step's slice, so inner
        /// progress never reaches the next step's start. With 4 steps and CurrentStep 1 the range
        /// is 25.25 to 49.75 and an inner 50 gives 37.5. Values outside 0 to 100 are clamped, while
        /// a single step passes the value through unchanged.
        /// </summary>
        private double NormalizeInnerPercentage(double inPercentage)
        {
         
            if (Steps == 1) return inPercentage;

            var lowerSegment = CurrentStep * StepSlice + StepSlice * 0.01;
            var higherSegment = CurrentStep * StepSlice + StepSlice * 0.99;


            if (inPercentage <= 0) return lowerSegment;
            if (inPercentage >= 100) return higherSegment;

            return (higherSegment - lowerSegment) * inPercentage / 100.0 + lowerSegment;
        }

        private void InnerProgressReport(IProgressDetails innerProgress, int refStep)
        {
            // Reports from a StepProgress of an earlier step are ignored once NextStep has moved
            // on.
            if (refStep == CurrentStep)
                Report(ConcatProgressMsg(_stepMessage, innerProgress.Message),
                    NormalizeInnerPercentage(innerProgress.ProgressPercentage));
        }


		/// <inheritdoc />
        public IProgress<IProgressDetails> NextStepProgress(string prefixMessage)
        {
            return NextStep(prefixMessage).ToProgress();
        }

		/// <inheritdoc />
        public IProgress<IProgressDetails> NextStepProgress()
        {
            return NextStep().ToProgress();
        }

		/// <inheritdoc />
        public IProgress<double> NextStepProgressDouble(string message)
        {
            return NextStep(message).ToProgressDouble();
        }

		/// <inheritdoc />
        public IProgress<double> NextStepProgressDouble()
        {
            return NextStep().ToProgressDouble();
        }

		/// <inheritdoc />
        public StepProgress NextStep(string message)
        {
            int step;
            lock (_concurrencyLock)
            {
                if (_hasReported) CurrentStep++;
                else _hasReported = true;

                if (Config.LogNextStep && !String.IsNullOrEmpty(message))  Trace.Debug($"Next step {message}");

                // If more steps are started than declared, Steps grows to fit: with Steps 2 the
                // third NextStep reaches CurrentStep 2, Steps becomes 3 and StepSlice shrinks from
                // 50 to 33.33, so later percentages shift.
                if (CurrentStep >= Steps)
                {
                    if (Config.LogStepsOverflowError) Trace?.Debug($"[{InstanceId}] Steps Overflow {CurrentStep}/{Steps}. Resetting Steps");
                    Steps = CurrentStep + 1;
                }

                _stepMessage = message;
                // The step is copied inside the lock so the report and the returned StepProgress
                // use the same value even if another thread advances meanwhile.
                step = CurrentStep;
            }
            
            // Announces the start of the step at its lower slice boundary, e.g. step 2 of 4 at 50.
            Report(message, step * StepSlice);

            return new StepProgress(InnerProgressReport, step);
        }

		/// <inheritdoc />
        public StepProgress NextStep()
        {
            // Reuses the previous step's message.
            return NextStep(_stepMessage);
        }

		/// <inheritdoc />
        public void  Complete(string message)
        {
            // Moving CurrentStep to Steps makes every StepProgress still held by callers stale, so
            // their inner reports are ignored.
            CurrentStep = Steps;
            Report(message, 100.00);
        }

		/// <inheritdoc />
        public void Complete()
        {
            Complete("");
        }

    }


    /// <summary>
    /// Handler variant that forwards only the overall percentage to an IProgress&lt;double&gt; and
    /// keeps the last message locally.
    /// </summary>
    public class StepProgressHandlerDouble : StepProgressHandlerBase
    {
        private readonly IProgress<double> _progress;
        private string _lastMessage;

        /// <inheritdoc />
        public override string LastMessageReported => _lastMessage;

        /// <inheritdoc />
        public override double LastPercentageReported => _lastPercent;

        /// <summary>
        /// NaN until the first accepted report.
        /// </summary>
        double _lastPercent = double.NaN;

        public StepProgressHandlerDouble(IProgress<double> progress, int steps, ITrace debugProgressLogger) : base(steps, debugProgressLogger)
        {
            _progress = progress;
        }


        protected override void Report(string message, double percentComplete)
        {
            // A null message keeps the previous one.
            if (message != null)
                _lastMessage = message;

            var threshold = 0.00001;

            // A value within 0.00001 of the last percentage, or below it, is dropped; while the
            // last is NaN both comparisons are false, so the first report always passes.
            if (Math.Abs(percentComplete - LastPercentageReported) < threshold ) return;
            if (percentComplete < LastPercentageReported) return;

            // A NaN percentage is not stored, so the last valid value is reported again.
            if(!double.IsNaN(percentComplete))
                _lastPercent = percentComplete;

            if (Config.ReportProgress)
                Trace?.Debug(
                    $"{LastPercentageReported:#.##}% {LastMessageReported} ({CurrentStep}/{Steps})");


            _progress?.Report(LastPercentageReported);
        }


    }
}
