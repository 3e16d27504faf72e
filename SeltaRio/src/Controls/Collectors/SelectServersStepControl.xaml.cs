/*
 * Code-behind that sorts the selected-servers disk list when a column's sort button is clicked, by
 * whether the server hosts VMs, by operating system or by CPU count. Each button's Style doubles
 * as its sort state. A click reads that state, resets all four sort buttons to inactive, then
 * sorts ascending if the button was inactive or descending and descending if it was ascending.
 * Ties are broken by server name. The sorted disks are copied into a new ObservableCollection that
 * replaces the view model's Disks.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Collectors
{
    /// <summary>
    /// Interaction logic for SelectServersStepControl.xaml
    /// </summary>
    public partial class SelectServersStepControl : WizardPanelControl
    {
        /// <summary>
        /// These three styles are loaded once and compared by reference, so they alone mark which
        /// column is sorted and in which direction.
        /// </summary>
        private Style _ascStyle;
        private Style _descStyle;
        private Style _inactiveStyle;

        public SelectServersStepControl()
        {
            InitializeComponent();

            // The keys below must match the SortButtons.xaml entries, since the handlers recognise
            // state only through these exact Style instances.
            ResourceDictionary resDict = new ResourceDictionary();
            resDict.Source = new System.Uri("/SeltaRio;component/ResourceDictionaries/SortButtons.xaml", System.UriKind.RelativeOrAbsolute);
            _ascStyle = (Style)resDict["Button_Sort_Asc"];
            _descStyle = (Style)resDict["Button_Sort_Desc"];
            _inactiveStyle = (Style)resDict["Button_Sort_Inactive"];
        }
        #region Sorting Implimentation

        private void btnServerTypeSort_Click(object sender, RoutedEventArgs e)
        {
            Button btnServerTypeSort = (Button)sender;
            // The state is read before ResetSorts runs, because the reset overwrites it; reading
            // it afterwards would make every click look inactive and always sort ascending.
            Style currStyle = EvaluateCurrentStyle(btnServerTypeSort);
            ResetSorts();

            var disks = GetDisks();
            // With no usable disks the handler stops here, so every sort button is left showing
            // inactive.
            if (disks == null || disks.Count() < 1) { return; }

            if (currStyle == _descStyle || currStyle == _inactiveStyle)
            {
                btnServerTypeSort.Style = _ascStyle;
                // The name tie-break stays ascending in both directions; only the primary key
                // flips.
                var newDisks = disks.OrderBy(x => x.Disk.Server.HostsVMs).ThenBy(x => x.Disk.Server.Name);
                UpdateDataContext(newDisks);
            }
            else
            {
                btnServerTypeSort.Style = _descStyle;
                var newDisks = disks.OrderByDescending(x => x.Disk.Server.HostsVMs).ThenBy(x => x.Disk.Server.Name);
                UpdateDataContext(newDisks);
            }
          
        }

        private void btnOperatingSystemSort_Click(object sender, RoutedEventArgs e)
        {
            Button buttonSortByOperationSystem = (Button)sender;
            Style currStyle = EvaluateCurrentStyle(buttonSortByOperationSystem);
            ResetSorts();

            var disks = GetDisks();
            if (disks == null || disks.Count() < 1) { return; }

            if (currStyle == _descStyle || currStyle == _inactiveStyle)
            {
                buttonSortByOperationSystem.Style = _ascStyle;
                var newDisks = disks.OrderBy(x => x.Disk.Server.OperatingSystem).ThenBy(x => x.Disk.Server.Name);
                UpdateDataContext(newDisks);
            }
            else
            {
                buttonSortByOperationSystem.Style = _descStyle;
                var newDisks = disks.OrderByDescending(x => x.Disk.Server.OperatingSystem).ThenBy(x => x.Disk.Server.Name);
                UpdateDataContext(newDisks);
            }
        }

        private void btnCpuCountSort_Click(object sender, RoutedEventArgs e)
        {
            Button buttonSortByCpuCount = (Button)sender;
            Style currStyle = EvaluateCurrentStyle(buttonSortByCpuCount);
            ResetSorts();

            var disks = GetDisks();
            if (disks == null || disks.Count() < 1) { return; }

            if (currStyle == _descStyle || currStyle == _inactiveStyle)
            {
                buttonSortByCpuCount.Style = _ascStyle;
                var newDisks = disks.OrderBy(x => x.Disk.Server.CpuCount).ThenBy(x => x.Disk.Server.Name);
                UpdateDataContext(newDisks);
            }
            else
            {
                buttonSortByCpuCount.Style = _descStyle;
                var newDisks = disks.OrderByDescending(x => x.Disk.Server.CpuCount).ThenBy(x => x.Disk.Server.Name);
                UpdateDataContext(newDisks);
            }
        }

        /// <summary>
        /// btnServerSort is reset too even though it has no handler here, so at most one button
        /// shows an active arrow.
        /// </summary>
        private void ResetSorts()
        {
            Button[] buttons = { btnServerSort, btnServerTypeSort, btnOperatingSystemSort, btnCpuCountSort };

            foreach (Button b in buttons)
            {
                b.Style = _inactiveStyle;
            }
        }

        private IEnumerable<DiskViewModel> GetDisks()
        {
            // Returns null both for a missing or wrong view model and for an empty list, and the
            // callers treat both the same way.
            if (this.DataContext == null || !(this.DataContext is SelectServersStepViewModel)) { return null; }

            SelectServersStepViewModel vm = (SelectServersStepViewModel)this.DataContext;
            if (vm.Disks == null || vm.Disks.Count < 1) { return null; }

            // Entries without a Disk or Server are skipped so the key selectors never dereference
            // null, and they are absent from the collection that replaces Disks. The query is
            // deferred and is evaluated when the new collection is built.
            var disks = vm.Disks.Where(x => x.Disk != null && x.Disk.Server != null);

            return disks;
        }

        /// <summary>
        /// The cast relies on the DataContext check GetDisks made earlier in the same click.
        /// </summary>
        private void UpdateDataContext(IOrderedEnumerable<DiskViewModel> disks)
        {
            ((SelectServersStepViewModel)this.DataContext).Disks = new ObservableCollection<DiskViewModel>(disks);
        }

        /// <summary>
        /// Any style other than ascending or descending, including null, counts as inactive, so the
        /// first click on a column sorts ascending.
        /// </summary>
        private Style EvaluateCurrentStyle(Button button)
        {

            if (button.Style == _ascStyle)
            {
                return _ascStyle;
            }
            else if (button.Style == _descStyle)
            {
                return _descStyle;
            }
            else
            {
                return _inactiveStyle;
            }
        }
        #endregion
    }
}
