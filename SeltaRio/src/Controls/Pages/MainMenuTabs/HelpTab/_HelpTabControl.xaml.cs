/*
 * The help tab: support links and the support bundle.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Pages.MainMenuTabs.HelpTab
{
    public partial class _HelpTabControl : UserControl
    {
        public _HelpTabControl()
        {
            InitializeComponent();
        }
    }
}
