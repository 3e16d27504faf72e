/*
 * The user flows of one category (a UserFlowGroupViewModel): one button per flow.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Pages.MainMenuTabs.ScanTab
{
    public partial class _DefaultUserFlowDisplay : UserControl
    {
        public _DefaultUserFlowDisplay()
        {
            InitializeComponent();
        }
    }
}
