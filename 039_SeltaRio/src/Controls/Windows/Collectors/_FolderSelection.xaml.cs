/*
 * Folder step of the older file-import flows: pick folders of exported files and list them with
 * their file counts.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _FolderSelection : WizardPanelControl
    {
        public _FolderSelection()
        {
            InitializeComponent();
        }
    }
}
