/*
 * Wizard panel code-behind that only builds its layout from XAML and adds no logic beyond what the
 * base WizardPanelControl supplies.
 */
using SeltaRio.Controls.Base;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.Collectors.Storage.Pure
{
    /// <summary>
    /// Interaction logic for _PureVersionSelectionControl.xaml
    /// </summary>
    public partial class _PureVersionSelectionControl : WizardPanelControl
    {
        public _PureVersionSelectionControl()
        {
            InitializeComponent();
        }
    }
}
