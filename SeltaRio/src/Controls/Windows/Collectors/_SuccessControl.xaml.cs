/*
 * Last step of a collection or upload: what was produced and where to go next.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _SuccessControl : WizardPanelControl
    {
        public _SuccessControl()
        {
            InitializeComponent();
        }
    }
}
