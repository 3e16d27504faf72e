/*
 * Introduction step: software-update and telemetry choices.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Introduction
{
    public partial class _SoftwareUpdateStepControl : WizardPanelControl
    {
        public _SoftwareUpdateStepControl()
        {
            InitializeComponent();
        }
    }
}
