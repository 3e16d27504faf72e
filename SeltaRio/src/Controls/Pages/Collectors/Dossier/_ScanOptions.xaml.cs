/*
 * File-system scan options: compressibility, deduplication, buffer size and verbose logging.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Dossier
{
    public partial class _ScanOptions : WizardPanelControl
    {
        public _ScanOptions()
        {
            InitializeComponent();
        }
    }
}
