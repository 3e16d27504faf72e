/*
 * Bindable state of the vSphere selection modal. It holds the title, notes, column headers and
 * button texts, the Clusters list, commands to toggle one or all clusters, and OK and Cancel. The
 * selection is read back through the Get methods rather than properties, and the instance is
 * disposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using SeltaRio.Controls.Modals;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection.Impl;
using GartaTro.SyvoVel.DomainObjects.VCenter;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection
{
    public interface IVSphereInfrastructureSelectionViewModel : IModalViewModel, IDisposable, INotifyPropertyChanged
    {
        string Title { get; set; }
        string Notes { get; set; }

        bool AllClustersSelected { get; set; }

        string NameColumnHeader { get; set; }
        string TargetTypeColumnHeader { get; set; }

        string OkButtonText { get; set; }
        string CancelButtonText { get; set; }

        ObservableCollection<VSphereInfrastructureItemViewModel> Clusters { get; set; }

        ICommand ToggleClusterIsSelected { get; set; }
        ICommand ToggleAllClustersSelected { get; set; }

        ICommand OK { get; set; }
        ICommand Cancel { get; set; }

        List<Datacenter> GetSelectedDatacenters();

        List<Cluster> GetSelectedClusters();
        /// <summary>
        /// The vCenter instance UUID comes back as a plain string, matching VCenterInstanceUuid on
        /// the modal.
        /// </summary>
        string GetVCenterInstanceUuid();
    }
}
