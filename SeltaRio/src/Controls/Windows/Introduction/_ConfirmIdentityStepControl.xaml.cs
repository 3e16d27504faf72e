/*
 * Introduction step: the user confirms the identity the metafile names.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Introduction
{
    public partial class _ConfirmIdentityStepControl : WizardPanelControl
    {
        public _ConfirmIdentityStepControl()
        {
            InitializeComponent();
        }
    }
}
