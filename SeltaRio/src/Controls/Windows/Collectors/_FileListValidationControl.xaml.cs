/*
 * Wizard panel whose code-behind only loads its XAML layout, so its behavior lives in the markup
 * and the WizardPanelControl base.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _FileListValidationControl.xaml
    /// </summary>
    public partial class _FileListValidationControl : WizardPanelControl
    {
        public _FileListValidationControl()
        {
            InitializeComponent();
        }


    }
}
