/*
 * Adapts a cluster-selection window to the modal interface by passing the view model's Yes and
 * Cancel events on to the window's DialogResult. When Yes is raised, the chosen datacenters,
 * clusters and instance UUID are copied from the view model into this object. Callers therefore
 * read the results from here after ShowDialog returns, not from the window.
 */
using System.Collections.Generic;
using System.Windows;

using SeltaRio.Controls.Modals.ConnectToEvteToModals;

using IModalViewModel = SeltaRio.Controls.Modals.IModalViewModel;
using IModalWindow = SeltaRio.Controls.Modals.IModalWindow;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection.Impl;

/// <summary>
/// A wrapper around <see cref="EvteToClusterDescriptorResultsModal"/> so we can expose properties
/// without returning the actual <see cref="EvteToClusterDescriptorResultsModal"/>
/// </summary>
public class EvteToClusterDescriptorResultsModalWrapper : IVSphereInfrastructureSelectionModal
{
    #region Private Fields
    private readonly EvteToClusterDescriptorResultsModal _modal;
    #endregion
    #region Constructors
    public EvteToClusterDescriptorResultsModalWrapper(VSphereInfrastructureSelectionViewModel viewModel)
    {
        _modal = new EvteToClusterDescriptorResultsModal(viewModel);
            
        // Marry the window event to DialogResult on the modal itself. Modal should be "unaware".
        viewModel.YesClicked += (_, __) =>
        {
            SelectedDatacenters = viewModel.GetSelectedDatacenters();
            SelectedClusters = viewModel.GetSelectedClusters();
            VCenterInstanceUuid = viewModel.GetVCenterInstanceUuid();
            _modal.DialogResult = true;
        };
        viewModel.CancelClicked += (_, __) => _modal.DialogResult = false;
    }
    #endregion
    #region Public Properties
    /// <summary>
    /// These stay null unless Yes was raised, so a cancelled dialog leaves them null.
    /// </summary>
    public List<GartaTro.SyvoVel.DomainObjects.VCenter.Datacenter> SelectedDatacenters { get; private set; }
    public List<GartaTro.SyvoVel.DomainObjects.VCenter.Cluster> SelectedClusters { get; private set; }
    public string VCenterInstanceUuid { get; private set; }
    #endregion
    #region IModalWindow
    public IModalViewModel ViewModel => _modal.DataContext as IModalViewModel;

    public Window Window => _modal;

    public bool? ShowDialog()
    {
        return _modal.ShowDialog();
    }

    public void Show()
    {
        _modal.Show();
    }

    public void Close()
    {
        _modal.Close();
    }
    #endregion
}
