/*
 * Hosts the saved settings wizard panel. InitializeComponent builds its XAML layout, and the view
 * model is handed to the WizardPanelControl base.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.SyvoVel.Shared;
using GartaTro.Collector.Common.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.GenAI.SavedSettings
{
    /// <summary>
    /// Interaction logic for SavedSettingsControl.xaml
    /// </summary>
    public partial class SavedSettingsControl
        : WizardPanelControl, ISavedSettingsView
    {
        // Constructors
        public SavedSettingsControl(ISavedSettingsViewModel viewModel)
            : base(viewModel)
        {
            // The base constructor receives the view model before the XAML content is created.
            InitializeComponent();
        }

        /// <summary>
        /// Creates an instance of the control. The ViewModel must be subsequently set for controls to be enabled.
        /// </summary>
        public SavedSettingsControl() : base()
        {
            InitializeComponent();
        }

    }
}
