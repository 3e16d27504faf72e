/*
 * The main menu header: HeaderController adds one tab button per header entry to HeaderGrid.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.MainMenu
{
    public partial class _Header : UserControl
    {
        public _Header()
        {
            InitializeComponent();
        }
    }
}
