/*
 * The run panel as the older server flow (V1, CollectorRunController) uses it: once the
 * controller has bound its CollectorRunViewModel, the primary progress bar and the time remaining
 * follow the clock from the run's start to its projected end.
 */
using System;
using System.Windows.Threading;
using SeltaRio.Models.ViewModels;

namespace SeltaRio.SyvoVel.CollectorRun;

public partial class MainWindow
{
    private DispatcherTimer _primaryCollectionProgressTimer;

    public void UpdatePrimaryCollectionProgress()
    {
        _primaryCollectionProgressTimer?.Stop();
        _primaryCollectionProgressTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _primaryCollectionProgressTimer.Tick += (sender, args) =>
        {
            if (!(DataContext is CollectorRunViewModel viewModel) || viewModel.StartTime == null || viewModel.ProjectedEndTime == null)
            {
                _primaryCollectionProgressTimer.Stop();
                return;
            }

            var duration = viewModel.ProjectedEndTime.Value - viewModel.StartTime.Value;
            var timeRemaining = viewModel.ProjectedEndTime.Value - DateTime.Now;
            if (duration <= TimeSpan.Zero || timeRemaining <= TimeSpan.Zero)
            {
                viewModel.PrimaryCollectionProgress = 100;
                if (viewModel.TimeRemaining != null) viewModel.TimeRemaining.Value = TimeSpan.Zero;
                _primaryCollectionProgressTimer.Stop();
                return;
            }

            viewModel.PrimaryCollectionProgress = 100d - 100d * timeRemaining.Ticks / duration.Ticks;
            if (viewModel.TimeRemaining != null) viewModel.TimeRemaining.Value = timeRemaining;
        };
        _primaryCollectionProgressTimer.Start();
    }
}
