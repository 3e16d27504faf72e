/*
 * Builds a collector-run wizard panel whose hint text block is filled from the view model's Hint
 * and refilled whenever Hint changes.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Utility;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun;
using System.Windows.Controls;
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : WizardPanelControl, ICollectorRunView
    {
        /// <summary>
        /// Sets no hint and subscribes to no view model.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        public MainWindow(ICollectorRunViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            txBlHint.AddTextWithLinks(viewModel.Hint);
            viewModel.PropertyChanged += (sender, args) =>
            {
                // Only Hint changes are handled; other properties are ignored.
                if (args.PropertyName == "Hint")
                {
                    // Old inlines are removed first so only the current hint is shown.
                    txBlHint.Inlines.Clear();
                    txBlHint.AddTextWithLinks(viewModel.Hint);
                }
            };
        }
    }
}
