/*
 * Creates StepProgressHandler instances wired to a trace logger. The logger given to the factory's
 * constructor takes precedence, and the logger passed to Get is used only when that one is null.
 */
using System;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Progress {
	public class StepProgressHandlerFactory : IStepProgressHandlerFactory
	{

		readonly ITrace _logger;
		public StepProgressHandlerFactory(ITrace logger)
		{
			_logger = logger;
		}
			
			
		public IStepProgressHandler Get(IProgress<IProgressDetails> progress, int steps, ITrace logger = null)
		{
			return new StepProgressHandler(progress, steps, _logger ?? logger);
		}

		public IStepProgressHandler Get(IProgress<IProgressDetails> progress, int steps, string stepMessage, ITrace logger = null)
		{
			return new StepProgressHandler(progress, steps, stepMessage, _logger ?? logger);
		}

	}
}
