using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors.Shared
{
    /// <summary>
    /// Interaction logic for CollectionMethodSelectionControl.xaml
    /// </summary>
    public partial class CollectionMethodSelectionControl : WizardPanelControl
    {
        public CollectionMethodSelectionControl()
        {
            InitializeComponent();
        }
    }
}
