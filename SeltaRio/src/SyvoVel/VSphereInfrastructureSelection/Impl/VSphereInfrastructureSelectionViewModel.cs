/*
 * Turns the model's datacenters into one flat list of selectable rows: one row per datacenter and
 * one per cluster under it, all selected at the start. A select-all flag stays in step with the
 * rows. Unticking any row clears the flag, ticking a row sets it only if every row is now ticked,
 * and toggling the flag copies its value to every row. OK and Cancel only raise events. The
 * subscriber then reads the chosen datacenters and clusters, which are found by matching the ids
 * of selected rows against the model's own objects.
 */
using DotNetPLog;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Commands;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GartaTro.SyvoVel.DomainObjects.VCenter;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection.Impl
{
    public sealed class VSphereInfrastructureSelectionViewModel : IVSphereInfrastructureSelectionViewModel
    {
        private readonly IVSphereInfrastructureSelectionModel _selectionModel;
        private bool _allClustersSelected;
        /// <summary>
        /// Holds datacenter rows and cluster rows together, despite the name; each row's TargetType
        /// tells which kind it is.
        /// </summary>
        private ObservableCollection<VSphereInfrastructureItemViewModel> _clusters;
        private bool _disposed;

        public string Title { get; set; }
        public string Notes { get; set; }

        public string NameColumnHeader { get; set; }
        public string TargetTypeColumnHeader { get; set; }
        public ObservableCollection<VSphereInfrastructureItemViewModel> Clusters
        {
            // Created lazily, so Initialize can append to it with no prior assignment. Only
            // replacing the whole collection raises PropertyChanged here.
            get
            {
                if (_clusters == null)
                    _clusters = new ObservableCollection<VSphereInfrastructureItemViewModel>();
                return _clusters;
            }
            set
            {
                _clusters = value;
                NotifyPropertyChanged(nameof(Clusters));
            }
        }
        public bool AllClustersSelected
        {
            get => _allClustersSelected;
            set
            {
                _allClustersSelected = value;
                NotifyPropertyChanged(nameof(AllClustersSelected));
            }
        }

        public ICommand ToggleClusterIsSelected { get; set; }
        public ICommand ToggleAllClustersSelected { get; set; }
        public ICommand OK { get; set; }
        public ICommand Cancel { get; set; }

        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CancelClicked;
        public event EventHandler YesClicked;
        public event EventHandler NoClicked;

        public VSphereInfrastructureSelectionViewModel(IVSphereInfrastructureSelectionModel selectionModel) 
        { 
            _selectionModel = selectionModel;
            Initialize();
        }
        public void Dispose()
        {
            // The _disposed guard makes a second call do nothing. Clearing the rows also empties
            // any list bound to them.
            if (_disposed)
                return;
            _disposed = true;

            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
            PropertyChanged = null;
            Clusters.Clear();
        }

        private void Initialize()
        {
            Title = Strings.GetString(Strings.StringIndex.VW_S_Title);
            Notes = Strings.GetString(Strings.StringIndex.VW_S_Notes);
            NameColumnHeader = Strings.GetString(Strings.StringIndex.VW_S_NameColumnHeader);
            TargetTypeColumnHeader = Strings.GetString(Strings.StringIndex.VW_S_TargetTypeColumnHeader);
            OkButtonText = Strings.GetString(Strings.StringIndex.GenericOk);
            CancelButtonText = Strings.GetString(Strings.StringIndex.GenericCancel);

            // Requires Datacenters to be populated already; if it is null, the foreach in
            // Translate throws. Rows are appended with DisplayName as the sort key.
            Clusters.AppendAndSort(Translate(_selectionModel.Datacenters).ToList(), item => item.DisplayName);

            // Every row starts selected, so the flag starts true. An empty list also gives true,
            // because All over no items is true.
            AllClustersSelected = Clusters.All(cluster => cluster.IsSelected);

            // Expects the row's IsSelected to hold its new value already. Example with three
            // ticked rows: unticking one sets the flag false at once, and ticking it again rescans
            // all three and sets the flag true.
            void ToggleClusterIsSelectedExecute(VSphereInfrastructureItemViewModel descriptor)
            {
                if (!descriptor.IsSelected)
                    AllClustersSelected = false;
                else
                    AllClustersSelected = Clusters.All(x => x.IsSelected);
            }
            ToggleClusterIsSelected = new RelayCommand<VSphereInfrastructureItemViewModel>(ToggleClusterIsSelectedExecute);

            // Expects AllClustersSelected to hold its new value already and copies it to every
            // row; each row raises its own PropertyChanged. The command parameter is ignored.
            void ToggleAllClustersSelectedExecute(object _)
            {
                foreach (var cluster in Clusters)
                    cluster.IsSelected = AllClustersSelected;
            }
            ToggleAllClustersSelected = new RelayCommand(ToggleAllClustersSelectedExecute);

            OK = new RelayCommand(_ => YesClicked?.Invoke(this, EventArgs.Empty));
            Cancel = new RelayCommand(_ => CancelClicked?.Invoke(this, EventArgs.Empty));
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each datacenter row is followed by its cluster rows. A cluster row keeps only the
        /// cluster's own id, with no link to its parent datacenter.
        /// </summary>
        private VSphereInfrastructureItemViewModel[] Translate(List<Datacenter> datacenters)
        {
            var vms = new List<VSphereInfrastructureItemViewModel>();

            foreach (var datacenter in datacenters)
            {
                vms.Add(new VSphereInfrastructureItemViewModel
                {
                    Id = datacenter.ManagedObjectId,
                    DisplayName = datacenter.Name,
                    TargetType = EvteToTargetType.DATACENTER,
                    IsSelected = true
                });

                if (datacenter.Clusters.Any())
                {
                    foreach (var cluster in datacenter.Clusters)
                    {
                        vms.Add(new VSphereInfrastructureItemViewModel
                        {
                            Id = cluster.ManagedObjectId,
                            DisplayName = cluster.Name,
                            TargetType = EvteToTargetType.CLUSTER,
                            IsSelected = true
                        });
                    }
                }
            }

            return vms.ToArray();
        }

        /// <summary>
        /// Ids go into a HashSet so that each lookup is constant time. The result keeps the model's
        /// order and returns the real Datacenter objects, each still carrying all of its clusters.
        /// For example, if DC-A is ticked and its cluster C1 is unticked, the list still returns
        /// DC-A with C1 inside it.
        /// </summary>
        public List<Datacenter> GetSelectedDatacenters()
        {
            var selectedDatacenterIds = new HashSet<string>(
                Clusters.Where(item => item.IsSelected && item.TargetType == EvteToTargetType.DATACENTER)
                        .Select(item => item.Id));

            return _selectionModel.Datacenters
                .Where(datacenter => selectedDatacenterIds.Contains(datacenter.ManagedObjectId))
                .ToList();
        }

        /// <summary>
        /// Flattens the clusters of every datacenter and keeps those whose row was ticked, whatever
        /// the parent row's state. For example, if DC-A is unticked and its cluster C1 is ticked,
        /// the result still contains C1.
        /// </summary>
        public List<GartaTro.SyvoVel.DomainObjects.VCenter.Cluster> GetSelectedClusters()
        {
            var selectedClusterIds = new HashSet<string>(
                Clusters.Where(item => item.IsSelected && item.TargetType == EvteToTargetType.CLUSTER)
                        .Select(item => item.Id));

            return _selectionModel.Datacenters
                .SelectMany(datacenter => datacenter.Clusters)
                .Where(cluster => selectedClusterIds.Contains(cluster.ManagedObjectId))
                .ToList();
        }

        /// <summary>
        /// Reads the UUID from the first datacenter only; an empty list gives null.
        /// </summary>
        public string GetVCenterInstanceUuid()
        {
            var datacenter = _selectionModel.Datacenters.FirstOrDefault();
            return datacenter?.VCenterInstanceUuid;
        }

    }

    /// <summary>
    /// One selectable row in the list. It starts selected through the field initializer, and
    /// Translate also sets IsSelected to true explicitly.
    /// </summary>
    public class VSphereInfrastructureItemViewModel : IVSphereInfrastructureItemViewModel
    {
        public string Id { get; set; }
        private bool _isSelected = true;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Notifies on every set, including a set to the unchanged value.
                NotifyPropertyChanged();
            }
        }
        public string DisplayName { get; set; }
        public EvteToTargetType TargetType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
