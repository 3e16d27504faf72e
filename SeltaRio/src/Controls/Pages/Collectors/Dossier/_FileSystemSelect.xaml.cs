/*
 * File-system scan: the drives, paths or imported list of paths to scan.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Dossier
{
    public partial class _FileSystemSelect : WizardPanelControl
    {
        public _FileSystemSelect()
        {
            InitializeComponent();
        }
    }
}
