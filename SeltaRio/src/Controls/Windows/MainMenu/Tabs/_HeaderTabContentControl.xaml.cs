/*
 * The main menu tab content. Tab indexes follow MainMenuButtonTabHelper.MapEnumToTab: 0 Scan (grdScanTab), 1 Upload SIOKIT (grdUploadIokitTab), 2 About (software update and telemetry), 3 Software update, 4 Help (grdHelpTab).
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.MainMenu.Tabs
{
    public partial class _HeaderTabContentControl : UserControl
    {
        public _HeaderTabContentControl()
        {
            InitializeComponent();
        }
    }
}
