using System;
using GartaTro.Collector.Common.Progress;

namespace GartaTro.Collector.Common.Interfaces;

/// <summary>
/// Splits overall progress into a fixed number of steps; StepSlice is the share each step takes.
/// </summary>
public interface IStepProgressHandler : INextRuntimeObject
{
    int Steps { get; }
    int CurrentStep { get; }
    double StepSlice { get; }

    /// <summary>
    /// The most recent message reported at the last step.
    /// </summary>
    string LastMessageReported { get; }

    /// <summary>
    /// The most recent percentage reported at the last step.
    /// </summary>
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
