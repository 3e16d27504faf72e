/*
 * Backup step: where to save the collected data as a file.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _BackupCollectionControl : WizardPanelControl
    {
        public _BackupCollectionControl()
        {
            InitializeComponent();
        }
    }
}
