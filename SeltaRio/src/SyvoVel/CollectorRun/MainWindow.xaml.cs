/*
 * Shows the collector-run panel and renders the view model's hint text with links, redrawing it
 * whenever the view model reports that Hint changed.
 */
using System.Windows.Controls;

using SeltaRio.Controls;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels;
using SeltaRio.SyvoVel.ImportServerList;
using SeltaRio.Utility;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.SyvoVel.CollectorRun;

public partial class MainWindow : WizardPanelControl, ICollectorRunView
{
	public MainWindow()
    {
        InitializeComponent();
    }

    public MainWindow(ICollectorRunViewModel viewModel)
		: base(viewModel)
	{
		InitializeComponent();
		txBlHint.AddTextWithLinks(viewModel.Hint);
		viewModel.PropertyChanged += (sender, args) =>
		{
			if (args.PropertyName == "Hint")
			{
				// The inlines are cleared first so that only the new hint is shown.
				txBlHint.Inlines.Clear();
				txBlHint.AddTextWithLinks(viewModel.Hint);
			}
		};
	}
}
