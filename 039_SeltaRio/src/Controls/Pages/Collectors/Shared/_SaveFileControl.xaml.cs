using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    /// <summary>
    /// Interaction logic for _SaveFileControl.xaml (the shared save-file step)
    /// </summary>
    public partial class _SaveFileControl : WizardPanelControl
    {
        public _SaveFileControl()
        {
            InitializeComponent();
        }
    }
}
