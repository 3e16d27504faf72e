/*
 * Code-behind for the wizard panel that lists discovered servers and disks; its only logic
 * forwards wheel input from either list to the outer scroll viewer.
 */
using SeltaRio.Controls.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeltaRio.GenAI.ServerDiscovery
{
	/// <summary>
	/// Interaction logic for ServerDiscoveryControl.xaml
	/// </summary>
	public partial class ServerDiscoveryControl : WizardPanelControl, IServerDiscoveryView
	{
		public ServerDiscoveryControl()
		{
			InitializeComponent();
		}

		public ServerDiscoveryControl(IServerDiscoveryViewModel viewModel) : base(viewModel)
		{
			InitializeComponent();
		}

		private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// The Handled check means each wheel turn is forwarded once; sender must be a Control
			// whose Parent is a UIElement.
			if (!e.Handled)
			{
				e.Handled = true;
				var newEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
				newEvent.RoutedEvent = MouseWheelEvent;
				newEvent.Source = sender;

				// bubble to the containing ScrollViewer
				((sender as Control).Parent as UIElement).RaiseEvent(newEvent);
			}
		}
	}
}
