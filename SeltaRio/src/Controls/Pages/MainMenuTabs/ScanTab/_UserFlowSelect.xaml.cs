/*
 * The Scan tab: the categories on the left, the user flows of the selected category on the right.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Pages.MainMenuTabs.ScanTab
{
    public partial class _UserFlowSelect : UserControl
    {
        public _UserFlowSelect()
        {
            InitializeComponent();
        }
    }
}
