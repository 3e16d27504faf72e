/*
 * Builds the view model for a two-option wizard step and wires its buttons, with the legacy option
 * selected by default. The two selection commands only set IsLegacySelected on the view model that
 * GetViewModel returns. Next copies that flag into AppRunner.Settings.IsLegacy, resets the
 * collector process and starts the matching collection type. Back hands control to the controller,
 * and Cancel resets the collector process.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors;

/// <summary>
/// Wizard step that chooses between the legacy array family and the newer one.
/// </summary>
public class VMAXFamilyService : BaseModalService
{
	private VMAXFamilyController _vmaxFamilyController;

	public VMAXFamilyService(VMAXFamilyController controller)
	{
		_vmaxFamilyController = controller;
	}

	public VMAXFamilyViewModel GetViewModel()
	{
		VMAXFamilyViewModel viewModel = new VMAXFamilyViewModel
		{
			HeaderText = Strings.GetString(StringIndex.CollectorVmaxFamilyHeader),
			ParagraphOneText = Strings.GetString(StringIndex.VmaxFamilyParagraphOne),
			SelectionOneHeader = Strings.GetString(StringIndex.VmaxFamilySelectionOneHeader),
			SelectionTwoHeader = Strings.GetString(StringIndex.VmaxFamilySelectionTwoHeader),
			ComingSoonText = Strings.GetString(StringIndex.VmaxFamilySelectionTwoCaption),
			SelectButtonText = Strings.GetString(StringIndex.SelectBtnString),
			BackButtonText = Strings.GetString(StringIndex.BackBtnStr),
			CancelButtonText = Strings.GetString(StringIndex.ExitBtnStr),
			NextButtonText = Strings.GetString(StringIndex.NextBtnStr),
			IsLegacySelected = true
		};
		// Each command closes over this one view model instance, so a click changes only the model
		// that this call returns.
		viewModel.SelectVMAXLegacyAction = new RelayCommand(delegate
		{
			ChangeSelectedType(viewModel, legacy: true);
		});
		viewModel.SelectVMAX3Action = new RelayCommand(delegate
		{
			ChangeSelectedType(viewModel, legacy: false);
		});
		viewModel.BackButtonAction = new RelayCommand(delegate
		{
			_vmaxFamilyController.GoBack();
		});
		viewModel.CancelButtonAction = new RelayCommand(delegate
		{
			// Cancel passes true to the reset, while the reset in GoNext passes false.
			AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true);
		});
		viewModel.NextButtonAction = new RelayCommand(delegate
		{
			GoNext(viewModel);
		});
		return viewModel;
	}

	private void GoNext(VMAXFamilyViewModel viewModel)
	{
		AppRunner.Settings.IsLegacy = viewModel.IsLegacySelected;
		// The current collector process is reset before the new collection type starts, so no
		// state from this step's flow carries over.
		AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, false);
		// The branch reads the setting just written, not the view model. A true flag starts
		// VMAX_1_2 and any other value starts VMAX_3.
		if (AppRunner.Settings.IsLegacy)
		{
			AppRunner.ProceedToCollectionProcess(CollectionType.VMAX_1_2);
			return;
		}

		AppRunner.ProceedToCollectionProcess(CollectionType.VMAX_3);
	}

	/// <summary>
	/// Only the flag is set here and nothing runs yet. For example, choosing legacy and then the
	/// other option leaves the flag false, so Next starts VMAX_3.
	/// </summary>
	private void ChangeSelectedType(VMAXFamilyViewModel viewModel, bool legacy = false)
	{
		viewModel.IsLegacySelected = legacy;
	}
}
