/*
 * Builds the view model for a modal that lists cluster descriptors with checkboxes, keeps an "all
 * selected" flag in step with the rows, and closes the modal through the controller with an OK or
 * CANCEL intent. GetViewModel fills the localized texts, wraps and sorts the descriptors, and then
 * wires commands. The command lambdas capture that one view model instance, so each toggle reads
 * and updates the same object the view is bound to.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.ConnectToEvteToControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ConnectToEvteToViewModels;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System.Collections.ObjectModel;
using System.Linq;

namespace SeltaRio.Services.Modals.ConnectToEvteToServices
{
    public class EvtetoClusterDescriptorsResultsService : BaseModalService
    {
        private EvteToClusterDescriptorResultsController _controller;

        public EvtetoClusterDescriptorsResultsService(EvteToClusterDescriptorResultsController controller)
        {
            _controller = controller;
        }

        public EvtetoClusterDescriptorSelectionViewModel GetViewModel(EvtetoClusterDescriptor[] clusters)
        {
            var viewModel = new EvtetoClusterDescriptorSelectionViewModel
            {
                Title = Strings.GetString(Strings.StringIndex.SELECTVMWARESCLUSTERTORESULTHEADER),
                Notes = Strings.GetString(Strings.StringIndex.VMWARECLUSTERDESCRIPTORRESULTSNOTES),
                NameColumnHeader = Strings.GetString(Strings.StringIndex.NAME),
                TargetTypeColumnHeader = Strings.GetString(Strings.StringIndex.TRANSFERMETHOD),
                OkButtonText = Strings.GetString(Strings.StringIndex.OK),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL)
            };

            // Null or empty input gives an empty collection, so the check below sets
            // AllClustersSelected to true because FirstOrDefault finds no unselected row.
            if (clusters == null || clusters.Length < 1)
            {
                viewModel.Clusters = new ObservableCollection<EvteToClusterDescriptorViewModel>();
            }
            else
            {
                // Rows are sorted by DisplayName, then TargetType, so two descriptors with the
                // same display name are ordered by their target type.
                var orderedClusters = clusters.Select(x => new EvteToClusterDescriptorViewModel(x)).OrderBy(x => x.DisplayName).ThenBy(x => x.TargetType);
                viewModel.Clusters = new ObservableCollection<EvteToClusterDescriptorViewModel>(orderedClusters);
            }

            // The flag is true only when no row is unselected.
            viewModel.AllClustersSelected = viewModel.Clusters.FirstOrDefault(x => !x.IsSelected) == null;

            viewModel.ToggleClusterIsSelected = new RelayCommand<EvteToClusterDescriptorViewModel>(m => EvaluateSingleClusterToggle(m, viewModel));
            viewModel.ToggleAllClustersSelected = new RelayCommand(x => EvaluateToggleAllClusters(viewModel));
            viewModel.OK = new RelayCommand(x => ReturnModal(MessageBoxPromptResultOkCancel.OK));
            viewModel.Cancel = new RelayCommand(x => ReturnModal(MessageBoxPromptResultOkCancel.CANCEL));

            return viewModel;
        }

        /// <summary>
        /// An unselected row clears the flag at once without a scan; a selected row needs a full
        /// scan because other rows may still be unselected.
        /// </summary>
        private void EvaluateSingleClusterToggle(EvteToClusterDescriptorViewModel descriptor, EvtetoClusterDescriptorSelectionViewModel viewModel)
        {
            if (!descriptor.IsSelected)
            {
                viewModel.AllClustersSelected = false;
                return;
            }

            viewModel.AllClustersSelected = viewModel.Clusters.FirstOrDefault(x => !x.IsSelected) == null;
        }

        private void EvaluateToggleAllClusters(EvtetoClusterDescriptorSelectionViewModel viewModel)
        {
            // Copies the current AllClustersSelected value onto every row; ToList is needed
            // because ForEach is a List method.
            viewModel.Clusters.ToList().ForEach(x => x.IsSelected = viewModel.AllClustersSelected);
        }

        /// <summary>
        /// The selection itself stays on the view model; only the intent goes to the controller.
        /// </summary>
        private void ReturnModal(MessageBoxPromptResultOkCancel intent)
        {
            _controller.CloseModal(intent);
        }
    }
}
