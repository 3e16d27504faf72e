/*
 * The main menu window: the header tabs go into grdHeader and the tab content into grdHeaderContent. Closing it asks AppRunner to shut the collector down, which may keep it open (a run in progress).
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controls.Windows
{
    public partial class MainMenuWindow : Window
    {
        public MainMenuWindow()
        {
            InitializeComponent();
        }

        private bool _shutdownRequested;

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_shutdownRequested)
            {
                return;
            }

            _shutdownRequested = true;
            e.Cancel = !AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED);
            _shutdownRequested = !e.Cancel;
        }
    }
}
