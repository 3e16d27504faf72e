using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _FolderSelection.xaml
    /// </summary>
    public partial class _FolderSelection : WizardPanelControl
    {
        public _FolderSelection()
        {
            InitializeComponent();
        }
    }
}
