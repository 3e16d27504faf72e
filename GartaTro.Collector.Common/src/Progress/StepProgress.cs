/*
 * Ties a step number to a callback and hands out IProgress objects whose reports are forwarded to
 * that callback, tagged with the step number.
 */
using System;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Progress
{
	public class StepProgress
	{
		private readonly Action<IProgressDetails, int> _onProgress;

		public int Step { get; }

		public StepProgress(Action<IProgressDetails, int> onProgress, int refStep)
		{
			_onProgress = onProgress;
			Step = refStep;
		}

		public IProgress<IProgressDetails> ToProgress()
		{
			var progress = new Progress<IProgressDetails>();
			// Progress<T> raises ProgressChanged on the synchronization context captured when it
			// was created, so the callback may run later and on that context.
			progress.ProgressChanged += (s, e) => _onProgress.Invoke(e, Step);
			return progress;
		}

		public IProgress<double> ToProgressDouble()
		{
			var progress = new Progress<double>();
			// A bare percentage is wrapped in ProgressDetails before it is forwarded.
			progress.ProgressChanged += (s, e) => _onProgress.Invoke(new ProgressDetails(e), Step);
			return progress;
		}
	}
}
