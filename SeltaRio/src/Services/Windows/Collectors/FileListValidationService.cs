/*
 * Builds the view model for the step that shows the result of validating the selected files, and
 * wires its back, exit and next buttons. Back empties the folder list in the shared settings
 * before the controller navigates back, and Exit resets the whole collector process. Next is
 * enabled only while the first folder in the settings holds at least one file.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System.Collections.ObjectModel;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors;

public class FileListValidationService : BaseModalService
{
	private FileListValidationController _controller;

	public FileListValidationService(FileListValidationController controller)
	{
		_controller = controller;
	}

	public FileListValidationViewModel GetViewModel()
	{
		FileListValidationViewModel result = new FileListValidationViewModel
		{
			ValidFileCountFormatted = Strings.GetString(StringIndex.ValidFileCountFormatted),
			ParagraphOne = string.Format(Strings.GetString(StringIndex.PmaxFileValidationParagraph), "https://support.collector-vendor.example/hc/en-us/sections/360012123233"),
			InvalidFilesLabel = Strings.GetString(StringIndex.InvalidFilesLabel),
			BackButtonText = Strings.GetString(StringIndex.BackBtnStr),
			CancelButtonText = Strings.GetString(StringIndex.ExitBtnStr),
			NextButtonText = Strings.GetString(StringIndex.NextBtnStr),
			InvalidFileList = new ObservableCollection<string>()
		};
		result.BackButtonAction = new RelayCommand(delegate
		{
			GoBack();
		});
		result.CancelButtonAction = new RelayCommand(delegate
		{
			AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true);
		});
		// The checks short-circuit in order, so an empty or null FolderList disables Next before
		// index 0 is read; a first folder with zero files also keeps it disabled.
		result.NextButtonAction = new RelayCommand((object x) => AppRunner.Settings.FolderList != null && AppRunner.Settings.FolderList.Count > 0 && AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Count > 0, delegate
		{
			_controller.GoNext();
		});
		return result;
	}

	private void GoBack()
	{
		// Emptying the shared list makes the Next condition above false until folders are added
		// again.
		AppRunner.Settings.FolderList.Clear();
		_controller.GoBack();
	}
}
