/*
 * The introduction window: the EULA, identity and software-update step panels are added to grdStepContainer.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows
{
    public partial class LayoutWindow : Window
    {
        public LayoutWindow()
        {
            InitializeComponent();
        }
    }
}
