/*
 * The software update tab.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.MainMenu.Tabs
{
    public partial class _SoftwareUpdateTab : UserControl
    {
        public _SoftwareUpdateTab()
        {
            InitializeComponent();
        }
    }
}
