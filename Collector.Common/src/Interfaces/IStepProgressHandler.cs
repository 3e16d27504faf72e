/*
 * Describes progress split into a fixed number of steps, each a slice of the whole. Callers
 * advance one step at a time, either directly or through progress reporters for the next step, and
 * finish with Complete.
 */
using Collector.Common.Progress;
using System;

namespace Collector.Common.Interfaces
{
    public interface IStepProgressHandler : INextRuntimeObject
    {
        int Steps { get; }
        int CurrentStep { get; }
        double StepSlice { get; }
        string LastMessageReported { get; }
        double LastPercentageReported { get; }
        void Complete();
        void Complete(string message);
        StepProgress NextStep();
        StepProgress NextStep(string message);
        IProgress<IProgressDetails> NextStepProgress();
        IProgress<IProgressDetails> NextStepProgress(string prefixMessage);
        IProgress<double> NextStepProgressDouble();
        IProgress<double> NextStepProgressDouble(string message);
    }
}
