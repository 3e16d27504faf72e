/*
 * Holds the state of a window for choosing EvteTo cluster targets: title, notes, column headers
 * and button captions, the cluster list, an all-selected flag and commands that the caller
 * assigns. Only AllClustersSelected and Clusters raise PropertyChanged; the text properties and
 * commands do not, so the view only sees their values if they are set before it binds.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Models.ViewModels.Entities;

namespace SeltaRio.Models.ConnectToEvteToViewModels
{
    /// <summary>
    /// A Model to select EvteTo Cluster Target(s)
    /// </summary>
    public class EvtetoClusterDescriptorSelectionViewModel : INotifyPropertyChanged
    {
        #region Properties
        private ObservableCollection<EvteToClusterDescriptorViewModel> _clusters;

        /// <summary>
        /// Title Property
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Notes Property
        /// </summary>
        public string Notes { get; set; }

        private bool _allClustersSelected;
        /// <summary>
        /// AllClustersSelected Property
        /// </summary>
        public bool AllClustersSelected
        {
            get { return _allClustersSelected; }
            // Raises on every assignment, even with an unchanged value; nothing in this class
            // keeps the flag in step with the clusters' own selection.
            set { _allClustersSelected = value; NotifyPropertyChanged(nameof(AllClustersSelected)); }
        }

        /// <summary>
        /// NameColumnHeader Property
        /// </summary>
        public string NameColumnHeader { get; set; }

        /// <summary>
        /// TargetTypeColumnHeader Property
        /// </summary>
        public string TargetTypeColumnHeader { get; set; }

        /// <summary>
        /// Clusters Property
        /// </summary>
        public ObservableCollection<EvteToClusterDescriptorViewModel> Clusters
        {
            get
            {
                // Created on first read, so Clusters never returns null, even after null has been
                // assigned.
                if (_clusters == null)
                    _clusters = new ObservableCollection<EvteToClusterDescriptorViewModel>();

                return _clusters;
            }

            set
            {
                // Replacing the whole collection notifies the view, while changes to items inside
                // it are reported by the ObservableCollection itself.
                _clusters = value; NotifyPropertyChanged(nameof(Clusters));
            }
        }

        /// <summary>
        /// ToggleClusterIsSelected Property
        /// </summary>
        public ICommand ToggleClusterIsSelected { get; set; }

        /// <summary>
        /// ToggleAllClustersSelected Property
        /// </summary>
        public ICommand ToggleAllClustersSelected { get; set; }

        /// <summary>
        /// OK Property
        /// </summary>
        public ICommand OK { get; set; }

        /// <summary>
        /// OkButtonText Property
        /// </summary>
        public string OkButtonText { get; set; }

        /// <summary>
        /// Cancel Property
        /// </summary>
        public ICommand Cancel { get; set; }

        /// <summary>
        /// CancelButtonText Property
        /// </summary>
        public string CancelButtonText { get; set; }
        #endregion

        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Event triggered when a property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// See INofityPropertyChanged
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            // Public, so code outside this class can raise notifications for any of its
            // properties.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
