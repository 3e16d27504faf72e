/*
 * Drives the step where the user picks one .bin file for a VMAX or PowerMax family collection,
 * loads it through an asset adaptor, and moves on. GetViewModel restores a file saved in the
 * StateManager under "SelectedBinFile" by an earlier successful load, or starts with an empty
 * list. Browse opens a file dialog, appends the picked paths to the data-context "FilePath" list,
 * checks each name, and keeps a single file in the view model. Next sets the legacy flag from the
 * chosen family type and loads the file under a progress modal. Only on success are the adaptor
 * and the file stored in the StateManager before the controller moves forward.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.PowerMax;
using GartaTro.AssetType.PowerMax.Config;
using GartaTro.AssetType.PowerMax.Helpers;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors
{
	public class VMAXFamilyServiceV2 : BaseModalService
	{
		private const string GartaTroSupportLink = "https://support.collector-vendor.example/hc/en-us/sections/360012123713-Knowledge-Base";

		private readonly VMAXFamilyV2Controller _vmaxFamilyV2Controller;
		private readonly CollectorProcessController _collectorProcessController;
		private readonly StateManager _stateManager;

		private readonly ProgressModalController _progressModalController;
		/// <summary>
		/// Set by the async work inside ConnectToAdaptor and read by its completion callback, which
		/// stores it in the StateManager.
		/// </summary>
		private IAssetAdaptor _assetAdaptor;

		private CollectionTypeHelper CollectionTypeInstance => SingeltonBase<CollectionTypeHelper>.Instance;

		public VMAXFamilyServiceV2(
			VMAXFamilyV2Controller controller,
			StateManager stateManager,
			CollectorProcessController collectorProcessController)
		{
			_vmaxFamilyV2Controller = controller;
			_progressModalController = new ProgressModalController();
			_stateManager = stateManager;
			_collectorProcessController = collectorProcessController;
		}

		public VMAXFamilyViewModel GetViewModel()
		{
			var viewModel = new VMAXFamilyViewModel()
			{
				HeaderText = Strings.GetString(StringIndex.CollectorVmaxFamilyHeader),
				ParagraphOneText = string.Format(Strings.GetString(StringIndex.GenericVmaxFileSelectionParagraph), GartaTroSupportLink),
				SelectionOneHeader = Strings.GetString(StringIndex.VmaxFamilySelectionOneHeader),
				SelectionTwoHeader = Strings.GetString(StringIndex.VmaxFamilyV2SelectionTwoHeader),
				SelectionThreeHeader = Strings.GetString(StringIndex.VmaxFamilySelectionThreeHeader),
				ComingSoonText = Strings.GetString(StringIndex.VmaxFamilySelectionTwoCaption),
				SelectButtonText = Strings.GetString(StringIndex.SelectBtnString),

				BackButtonText = Strings.GetString(StringIndex.BackBtnStr),
				CancelButtonText = Strings.GetString(StringIndex.ExitBtnStr),
				NextButtonText = Strings.GetString(StringIndex.NextBtnStr),
				IsPmax4Enabled = AppRunner.IsPmax4ToggleEnabled()
			};
			// A file is present only after an earlier load finished, because the completion
			// callback in ConnectToAdaptor is what adds this key.
			var fileSelectionAttribute = _stateManager.Contains<FileSelectionAttributeModel>("SelectedBinFile")
				? _stateManager.Get<FileSelectionAttributeModel>("SelectedBinFile")
				: null;
			if (fileSelectionAttribute != null)
			{
				viewModel.IsNextButtonEnabled = true;
				// With a file already loaded, Next starts enabled and the family type is read back
				// from the StateManager together with the file.
				viewModel.SelectedVmaxFamilyType = _stateManager.Get<PowerMaxProductType>("SelectedVmaxFamilyType");
				// The stored model's remove command captured the earlier view model, so it is
				// rebound to the new instance; otherwise removal would update a view model that is
				// no longer shown.
				fileSelectionAttribute.RemoveButtonAction = new RelayCommand(param => RemoveSelectedFile(param, viewModel));
				viewModel.FileSelectionAttribute = new ObservableCollection<FileSelectionAttributeModel>
				{
					fileSelectionAttribute
				};
			}
			else
			{
				viewModel.FileSelectionAttribute = new ObservableCollection<FileSelectionAttributeModel>();
			}

			viewModel.BrowseForFileButtonText = Strings.GetString(StringIndex.BrowseForFileBtnStr);
			viewModel.CancelButtonText = Strings.GetString(StringIndex.ExitBtnStr);
			viewModel.NextButtonText = Strings.GetString(StringIndex.NextBtnStr);
			viewModel.BrowseForFileButtonAction = new RelayCommand(delegate
			{
				FileSelectionProcess(viewModel);
			});
			viewModel.BackButtonAction = new RelayCommand(delegate
			{
				_vmaxFamilyV2Controller.GoBack();
			});
			viewModel.CancelButtonAction = new RelayCommand(delegate
			{
				AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true);
			});
			// Next can execute only while IsNextButtonEnabled is true. Adding a valid file sets
			// that flag, and removing a file clears it.
			viewModel.NextButtonAction = new RelayCommand((object x) => viewModel.IsNextButtonEnabled, delegate
			{
				GoNext(viewModel, _vmaxFamilyV2Controller);
			});
			return viewModel;
		}

		private void GoNext(VMAXFamilyViewModel viewModel, VMAXFamilyV2Controller _vmaxFamilyV2Controller)
		{
			// Legacy mode is on only for PowerMaxOs_5978_479; every other family type clears it.
			AppRunner.Settings.IsLegacy = viewModel.SelectedVmaxFamilyType == PowerMaxProductType.PowerMaxOs_5978_479;
			ConnectToAdaptor(viewModel, _vmaxFamilyV2Controller);
		}
		
		private void FileSelectionProcess(VMAXFamilyViewModel viewModel)
		{
			List<string> validFileTypes = GetValidFileTypes();
			// The dialog is filtered to the "bin" type with a "*" prefix, and nothing changes when
			// no path comes back.
			string[] selectedPaths = UtilityHelper.OpenFileDialog(false, validFileTypes, GetValidFilePrefix());
			if (selectedPaths.Length != 0)
			{
				AppRunner.Settings.FileList = null;
				// Paths go into the data context before any name check, so a rejected name still
				// ends up in the "FilePath" list.
				AddSelectedFilePathToDataContext(selectedPaths);
				foreach (string filePath in selectedPaths)
				{
					try
					{
						FileSelectionAttributeModel newFile = new FileSelectionAttributeModel
						{
							FilePath = filePath,
							FileName = Path.GetFileName(filePath),
							RemoveButtonText = Strings.GetString(StringIndex.RemoveBtnStr)
						};
						newFile.RemoveButtonAction = new RelayCommand((object param) => RemoveSelectedFile(param, viewModel));
						if (ValidateFileName(filePath))
						{
							// AddFileToViewModel overwrites slot 0, so when several valid paths
							// are picked, only the last one stays in the view model.
							AddFileToViewModel(viewModel, newFile);
							viewModel.IsNextButtonEnabled = true;
						}
						else
						{
							AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.InvalidFileNameTitle), string.Format(Strings.GetString(StringIndex.InvalidFileNameMessage), CollectionTypeInstance.GetSupportSite(AppRunner.Settings.CurrentCollectionType)));
						}
					}
					catch (Exception ex)
					{
						// A failure on one path is shown to the user and the loop continues with
						// the remaining paths.
						AppRunner.DisplayErrorMessage("Error", ex.Message);
					}

					_vmaxFamilyV2Controller.Panel.lsbFile.Items.Refresh();
				}
			}
		}
		
		private void ConnectToAdaptor(VMAXFamilyViewModel viewModel, VMAXFamilyV2Controller _vmaxFamilyV2Controller)
		{
			// This reads index 0, so at least one file must be in the list; Next is enabled only
			// after a file has been added.
			string filePath = viewModel.FileSelectionAttribute[0].FilePath;
			var cancellationTokenSource = new CancellationTokenSource();
			// The support link always comes from VMAX_3, whatever family type is selected.
			var config = new PowerMaxConfig()
			{
				SymApiDbBinPath = filePath,
				SupportLink = CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_3),
			};

			// ShowProgress takes the async work, an error handler, and a completion callback; the
			// StateManager is updated only in the completion callback.
			_progressModalController.ShowProgress(
				"Loading Bin Data",
				cancellationTokenSource,
				async (proc) =>
				{
					var progress = new Progress<IProgressDetails>();
					// Adaptor progress events are forwarded to the modal as a bare percentage.
					progress.ProgressChanged += (s, e) => proc.Report(e.ProgressPercentage);
					_assetAdaptor = await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnectionAsync(config, progress, cancellationTokenSource.Token);
				},
				e => _progressModalController.ReportError("Error", e.Message),
				() =>
				{
					// These two entries are what GetViewModel reads back to restore the loaded
					// file on a later visit.
					_stateManager.Add("AssetAdaptor", _assetAdaptor);
					_stateManager.Add("SelectedBinFile", viewModel.FileSelectionAttribute.FirstOrDefault());
					_vmaxFamilyV2Controller.GoNext();
				});
		}
		
		private List<string> GetValidFileTypes()
		{
			return new List<string> { "bin" };
		}

		private string GetValidFilePrefix()
		{
			return "*";
		}
		
		/// <summary>
		/// Missing files are pruned first. If entries remain, the new paths are appended, the file
		/// is flagged as changed, and the performance-collection choice is cleared. Example: a
		/// stored ["a.bin"] that still exists, plus a pick of ["b.bin"], gives ["a.bin","b.bin"]
		/// with IsSelectedBinFileChanged true. With nothing stored, the pick replaces the list and
		/// the flag is false.
		/// </summary>
		private void AddSelectedFilePathToDataContext(string[] selectedFiles)
		{
			RemoveInvalidPathAlreadyExists();
			List<string> fromDataContextList = DataContexHelper.GetFromDataContextList<string>("FilePath");
			if (fromDataContextList != null && fromDataContextList.Count > 0)
			{
				_stateManager.Add("IsSelectedBinFileChanged", true);
				_stateManager.Remove("WithPerformanceCollectionChecked");
				// Paths are appended without a duplicate check, so picking the same file twice
				// stores it twice.
				fromDataContextList.AddRange(selectedFiles);
				DataContexHelper.AddOrUpdateToDataContext("FilePath", fromDataContextList);
				return;
			}

			_stateManager.Add("IsSelectedBinFileChanged", false);
			DataContexHelper.AddOrUpdateToDataContext("FilePath", selectedFiles.ToList());
		}

		private void RemoveInvalidPathAlreadyExists()
		{
			List<string> fromDataContextList = DataContexHelper.GetFromDataContextList<string>("FilePath");
			if (fromDataContextList != null && fromDataContextList.Count > 0)
			{
				// The loop walks backwards so that RemoveAt does not shift entries that have not
				// been visited yet.
				for (int index = fromDataContextList.Count - 1; index >= 0; index--)
				{
					string item = fromDataContextList[index];
					// Empty entries are kept; only non-empty paths that no longer exist on disk
					// are dropped.
					if (!string.IsNullOrEmpty(item) && !File.Exists(item))
					{
						fromDataContextList.RemoveAt(index);
						DataContexHelper.AddOrUpdateToDataContext("FilePath", fromDataContextList);
					}
				}
			}
		}

		private void RemoveSelectedFile(object name, VMAXFamilyViewModel viewModel)
		{
			// Next is disabled even when the file list was not empty, so the user must add a file
			// again before continuing.
			viewModel.IsNextButtonEnabled = false;
			RemoveSelectedPathFromDataContext(name);
			viewModel.FileSelectionAttribute.Remove((FileSelectionAttributeModel)name);
			_vmaxFamilyV2Controller.Panel.lsbFile.Items.Refresh();
		}
		
		private bool ValidateFileName(string filePath)
		{
			// Only .bin names (any case) containing a space are rejected; any other extension always passes.
			if (string.Equals(Path.GetExtension(filePath), ".bin", StringComparison.OrdinalIgnoreCase) && Path.GetFileName(filePath).Contains(" "))
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Only the first entry whose full path matches is removed. The comparison is
		/// case-sensitive, so paths that differ only in letter case do not match.
		/// </summary>
		private void RemoveSelectedPathFromDataContext(object objectValue)
		{
			FileSelectionAttributeModel fileSelectionAttributeModel = (FileSelectionAttributeModel)objectValue;
			List<string> fromDataContextList = DataContexHelper.GetFromDataContextList<string>("FilePath");
			int index = 0;
			if (fromDataContextList != null && fromDataContextList.Count > 0)
			{
				foreach (string item in fromDataContextList)
				{
					// Empty entries skip GetFullPath, which rejects an empty string, and they are
					// never matched.
					string storedFullPath = string.IsNullOrEmpty(item) ? item : Path.GetFullPath(item);
					string removedFullPath = Path.GetFullPath(fileSelectionAttributeModel.FilePath);
					if (!string.IsNullOrEmpty(item) && storedFullPath.Equals(removedFullPath))
					{
						fromDataContextList.RemoveAt(index);
						DataContexHelper.AddOrUpdateToDataContext("FilePath", fromDataContextList);
						// Breaking right after RemoveAt is required, because continuing the
						// foreach over a modified List throws.
						break;
					}

					index++;
				}
			}
		}

		/// <summary>
		/// Keeps at most one file in the view model by replacing slot 0 instead of adding a second
		/// entry.
		/// </summary>
		private void AddFileToViewModel(VMAXFamilyViewModel viewModel, FileSelectionAttributeModel newFile)
		{
			if (viewModel.FileSelectionAttribute.Count > 0)
			{
				viewModel.FileSelectionAttribute[0] = newFile;
			}
			else
			{
				viewModel.FileSelectionAttribute.Add(newFile);
			}

			// The latest file is also saved to the settings data context under
			// "FileSelectionAttribute".
			AppRunner.Settings.AddOrUpdateToDataContext("FileSelectionAttribute", newFile);
		}
	}
}
