/*
 * Progress of a collector run, packaging or upload.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _CollectorRunProgressControl : WizardPanelControl
    {
        public _CollectorRunProgressControl()
        {
            InitializeComponent();
        }
    }
}
