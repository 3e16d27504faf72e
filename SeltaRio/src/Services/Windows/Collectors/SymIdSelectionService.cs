/*
 * Builds and drives the view model for picking one SymID from a list when the collection type is
 * VMAX_3. The view model lives in a field, so GetViewModel must run before SymIdSelected, which
 * reads and updates that same instance. Next records the chosen id in the settings data context
 * and then navigates. When performance collection is off, Next first sends a config-only selection
 * message to the first target. Back clears the SymID list before the controller steps back, unless
 * the view model supplies its own BackAction.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Services.Windows;
using SeltaRio.Utility.Enums;
using System.Collections.ObjectModel;
using System.Linq;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors;

public class SymIdSelectionService : BaseModalService<SymIdSelectionController, SymIdSelectionViewModel>
{
	private SymIdSelectionViewModel viewModel;

	public SymIdSelectionService(SymIdSelectionController controller)
	{
		_controller = controller;
	}

	public SymIdSelectionViewModel GetViewModel()
	{
		// A view model is created only for VMAX_3; for any other type the field keeps whatever an
		// earlier call stored.
		if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3)
		{
			viewModel = GetVMAX3ViewModel();
		}

		viewModel.BackButtonText = Strings.GetString(StringIndex.BackBtnStr);
		viewModel.CancelButtonText = Strings.GetString(StringIndex.ExitBtnStr);
		viewModel.NextButtonText = Strings.GetString(StringIndex.NextBtnStr);
		viewModel.NextButtonAction = new RelayCommand(delegate
		{
			GoNext(viewModel);
		});
		viewModel.CancelButtonAction = new RelayCommand(delegate
		{
			AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true);
		});
		// Back can execute only while BackButtonText is non-empty, and the condition is evaluated
		// against the field instance at check time.
		viewModel.BackButtonAction = new RelayCommand((object x) => !string.IsNullOrEmpty(viewModel.BackButtonText), delegate
		{
			GoBack(viewModel);
		});
		// CanGoBack is true only for VMAX_3, the same case that creates the view model above.
		viewModel.CanGoBack = AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3;
		// A supplied BackAction replaces the default command, so the SymID list is not cleared and
		// GoBack here does not run.
		if (viewModel.BackAction != null)
		{
			viewModel.BackButtonAction = new RelayCommand((object x) => !string.IsNullOrEmpty(viewModel.BackButtonText), viewModel.BackAction);
		}

		return viewModel;
	}

	private SymIdSelectionViewModel GetVMAX3ViewModel()
	{
		SymIdSelectionViewModel result = new SymIdSelectionViewModel
		{
			HeaderText = Strings.GetString(StringIndex.PmaxSymIdSelectionHeader),
			ParagraphOneText = Strings.GetString(StringIndex.PmaxSymIdSelectionParagraphOne),
			ColumnOneText = Strings.GetString(StringIndex.PmaxColumnOneText),
			ColumnTwoText = Strings.GetString(StringIndex.PmaxPerfSeconds),
			SymIdList = new ObservableCollection<VMAXFileValidationResultViewModel>()
		};
		return result;
	}

	private void GoBack(SymIdSelectionViewModel viewModel)
	{
		viewModel.SymIdList.Clear();
		_controller.GoBack();
	}

	private void GoNext(SymIdSelectionViewModel viewModel)
	{
		if (!AppRunner.Settings.WithPerformanceCollection)
		{
			_ = TargetManager.Instance;
			Target target = _targetManager.GetTargets().FirstOrDefault();
			if (target != null)
			{
				// The message is built as plain text with the id inserted between quotes. For
				// example, a SelectedSymID of 000123 yields "selectedSid" :"000123".
				string json = "{\"messageName\" : \"Vmax-3-SelectSidForConfigOnly\",\"data\":{ \"selectedSid\" :\"" + viewModel.SelectedSymID + "\"}}";
				_targetManager.DoTarget2GenericMethod(target, json);
			}
		}
		// The id is stored whether or not performance collection is on, and that flag then tells
		// the controller which step comes next.
		AppRunner.Settings.AddOrUpdateToDataContext("Vmax3_SelectedSymId", viewModel.SelectedSymID);
		_controller.GoNext(AppRunner.Settings.WithPerformanceCollection);
	}

	public void SymIdSelected(string symId)
	{
		// The previous id is saved under its own key before it is overwritten, so both old and new
		// selections remain readable from the data context.
		AppRunner.Settings.AddOrUpdateToDataContext("Vmax3_OldSelectedSymId", viewModel.SelectedSymID);
		viewModel.SelectedSymID = symId;
	}
}
