/*
 * The vSphere cluster selection dialog: the clusters a vCenter offers, each to be ticked for
 * collection. The older server flow (V1, EvteToClusterDescriptorResultsController) sets its
 * DataContext itself; the newer one (V2) hands its view model to the constructor and reads the
 * choice through EvteToClusterDescriptorResultsModalWrapper.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection.Impl;

namespace SeltaRio.Controls.Modals.ConnectToEvteToModals
{
    public partial class EvteToClusterDescriptorResultsModal : Window
    {
        public EvteToClusterDescriptorResultsModal()
        {
            InitializeComponent();
            MouseDown += (sender, e) =>
            {
                if (e.ChangedButton == MouseButton.Left)
                    DragMove();
            };
        }

        public EvteToClusterDescriptorResultsModal(VSphereInfrastructureSelectionViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
