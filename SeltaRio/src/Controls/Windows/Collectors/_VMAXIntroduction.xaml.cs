/*
 * Code-behind for a wizard panel that does nothing but initialize its XAML components; it adds no
 * handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _VMAXIntroduction.xaml
    /// </summary>
    public partial class _VMAXIntroduction : WizardPanelControl
    {
        public _VMAXIntroduction()
        {
            InitializeComponent();
        }
    }
}
