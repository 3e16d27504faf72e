using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _FileSelection.xaml
    /// </summary>
    public partial class _FileSelection : WizardPanelControl
    {
        public _FileSelection()
        {
            InitializeComponent();
        }
    }
}
