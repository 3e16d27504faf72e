/*
 * Refreshes a collection progress panel by polling its view model on a background task that
 * UpdateProgress starts. A shared flag lets repeated calls run at most one loop, and the loop ends
 * at 100 percent or once collection has run and then stopped.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controls.Windows.Collectors.NetApp
{
    /// <summary>
    /// Interaction logic for _PerformanceCollectionProgressControl.xaml
    /// </summary>
    public partial class _PerformanceCollectionProgressControl : WizardPanelControl
    {
        public _PerformanceCollectionProgressControl()
        {
            InitializeComponent();
        }
        private void DataTemplate_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {

        }

        /// <summary>
        /// Zero when idle and one while a polling task runs; it is changed only through Interlocked
        /// so that concurrent callers agree on it.
        /// </summary>
        private int _isPolling;

        /// <summary>
        /// Polls the view model in the background until progress reaches 100 or collection stops.
        /// </summary>
        public void UpdateProgress()
        {
            PerformanceCollectionProgressViewModel viewModel = (PerformanceCollectionProgressViewModel) this.DataContext;
            if (viewModel == null || viewModel.ProgressBarProgress == 100)
            {
                return;
            }
            // Atomically swaps the flag from 0 to 1, and a caller that finds it already set
            // returns and leaves the running loop in charge.
            if (System.Threading.Interlocked.CompareExchange(ref _isPolling, 1, 0) != 0)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    bool wasCollecting = false;
                    while (viewModel.ProgressBarProgress < 100)
                    {
                        if (AppRunner.IsCollecting)
                        {
                            wasCollecting = true;
                            viewModel.UpdateProgressAndTimeRemaining();
                        }
                        else if (wasCollecting)
                        {
                            // Collection that has not started yet keeps the loop waiting, so only
                            // a stop after collection was seen running ends polling early.
                            break;
                        }
                        System.Threading.Thread.Sleep(200);
                    }
                }
                finally
                {
                    System.Threading.Interlocked.Exchange(ref _isPolling, 0);
                }
            });
        }
    }
}
