using System;

namespace GartaTro.Collector.Common.Interfaces;

/// <summary>
/// Creates step handlers reporting to progress; the logger is optional.
/// </summary>
public interface IStepProgressHandlerFactory
{
  IStepProgressHandler Get(IProgress<IProgressDetails> progress, int steps, ITrace? logger = null);
  IStepProgressHandler Get(IProgress<IProgressDetails> progress, int steps, string stepMessage, ITrace? logger = null);
}
