/*
 * Drives a folder-picking step for several collection types. GetViewModel builds a type-specific
 * view model, wires its button commands and keeps it in _viewModel, which every later step reads.
 * A folder from the dialog or the typed path goes through ApplySelectedFolder and
 * ProcessSelectedFolder, which list files by type-specific extensions and name prefix and check
 * for empty or mixed results. UpdateSelectedFolder then trims and labels the entry, and
 * FolderProcess adds it to the view model's list. Chosen file paths are mirrored into the shared
 * "FilePath" data-context list, and GoNextStep copies the filtered folder list into
 * AppRunner.Settings before moving on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Properties;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Inventory;
using Newtonsoft.Json;

namespace SeltaRio.Services.Collectors
{
	public class FolderSelectionService : BaseModalService
	{
		private FolderSelectionController _folderSelectionController;

		/// <summary>
		/// Set only by GetViewModel and read by ProcessSelectedFolder, UpdateSelectedFolder,
		/// FolderProcess and GoNextStep, so GetViewModel must run before any folder is applied.
		/// </summary>
		private FolderSelectionViewModel _viewModel;

		public FolderSelectionService(FolderSelectionController controller)
		{
			_folderSelectionController = controller;
		}

		/// <summary>
		/// A builder supplies the type-specific text and file types. The shared button texts, an
		/// empty folder list and an empty path are then written over it, so a builder cannot preset
		/// them. A type not listed in the switch keeps a blank view model.
		/// </summary>
		public FolderSelectionViewModel GetViewModel(CollectionType type, bool isLegacy = false)
		{
			FolderSelectionViewModel folderSelectionViewModel = new FolderSelectionViewModel();
			switch (type)
			{
			case CollectionType.ClariionVNX:
				folderSelectionViewModel = GetClariionVNXViewModel();
				break;
			case CollectionType.VMAX_1_2:
				folderSelectionViewModel = GetVMAXViewModel(isLegacy);
				break;
			case CollectionType.Networker:
				folderSelectionViewModel = GetNetworkerViewModel();
				break;
			case CollectionType.Netbackup:
				folderSelectionViewModel = GetNetbackupViewModel();
				break;
			case CollectionType.TSM:
				folderSelectionViewModel = GetTSMViewModel();
				break;
			case CollectionType.Hitachi:
				folderSelectionViewModel = GetHitachiViewModel();
				break;
			}
			folderSelectionViewModel.SelectFolderButtonText = Strings.GetString(298);
			folderSelectionViewModel.ApplyFolderButtonText = Strings.GetString(267);
			folderSelectionViewModel.CancelButtonText = Strings.GetString(323);
			folderSelectionViewModel.NextButtonText = Strings.GetString(327);
			folderSelectionViewModel.FolderAttribs = new ObservableCollection<FolderAttribs>();
			folderSelectionViewModel.CurrentFolderPath = "";
			// ClariionVNX and VMAX_1_2 take one folder, so once the list has an entry the select
			// and apply buttons disable for them.
			bool canSelectMultipleFolders = CanSelectMultipleFolders(type);
			folderSelectionViewModel.SelectFolderButtonAction = new RelayCommand(new Predicate<object>(delegate
			{
				if (folderSelectionViewModel.FolderAttribs.Count >= 1)
				{
					return canSelectMultipleFolders;
				}
				return true;
			}), delegate
			{
				FolderSelection();
			});
			// Apply also needs a typed path; an empty CurrentFolderPath keeps it disabled whatever
			// the list holds.
			folderSelectionViewModel.ApplyFolderButtonAction = new RelayCommand(new Predicate<object>(delegate
			{
				if (!string.IsNullOrEmpty(folderSelectionViewModel.CurrentFolderPath))
				{
					if (folderSelectionViewModel.FolderAttribs.Count >= 1)
					{
						return canSelectMultipleFolders;
					}
					return true;
				}
				return false;
			}), delegate
			{
				ApplySelectedFolder(folderSelectionViewModel.CurrentFolderPath);
			});
			// Only the VMAX builders supply BackAction, which restarts the collector on the
			// VMAXPowerMax type; other types fall back to the controller's GoBack.
			Action<object> backAction = delegate
			{
				_folderSelectionController.GoBack();
			};
			if (folderSelectionViewModel.BackAction != null)
			{
				backAction = folderSelectionViewModel.BackAction;
			}
			// Back stays disabled while BackButtonText is null or empty, and the ClariionVNX and
			// Hitachi builders never set it.
			folderSelectionViewModel.BackButtonAction = new RelayCommand(new Predicate<object>(delegate
			{
				return !string.IsNullOrEmpty(folderSelectionViewModel.BackButtonText);
			}), backAction);
			folderSelectionViewModel.CancelButtonAction = new RelayCommand(delegate
			{
				AppRunner.ResetCollectorProcess();
			});
			// Next enables only once at least one listed folder has a file, so a folder whose
			// files were all filtered out does not count.
			folderSelectionViewModel.NextButtonAction = new RelayCommand(new Predicate<object>((object x) => folderSelectionViewModel.FolderAttribs.Where((FolderAttribs w) => w.TotalFileCount > 0).ToList().Count > 0), delegate
			{
				GoNextStep(folderSelectionViewModel);
			});
			_viewModel = folderSelectionViewModel;
			return folderSelectionViewModel;
		}

		/// <summary>
		/// FileTypeOne and FileTypeTwo here drive the mixed-type check in ProcessSelectedFolder and
		/// the per-folder file filter in GoNextStep.
		/// </summary>
		private FolderSelectionViewModel GetClariionVNXViewModel()
		{
			return new FolderSelectionViewModel
			{
				HeaderText = Strings.GetString(281),
				ParagraphAllowedTypes = Strings.GetString(268),
				ParagraphOneText = Strings.GetString(284),
				ParagraphTwoAText = Strings.GetString(287),
				ParagraphWarning = Strings.GetString(305),
				ParagraphThreeText = string.Format(Strings.GetString(290), "https://support.collector.example/hc/en-us/articles/360047340713"),
				CurrentType = CollectionType.ClariionVNX,
				MultiFileTypes = true,
				FileTypeOne = ".NAR",
				FileTypeTwo = ".NAZ"
			};
		}

		/// <summary>
		/// Both VMAX layouts set the same BackAction and differ in their texts and the IsLegacy
		/// flag, which later picks the accepted extensions and the count label.
		/// </summary>
		private FolderSelectionViewModel GetVMAXViewModel(bool isLegacy = false)
		{
			if (isLegacy)
			{
				return GetVMAXLegacyViewModel();
			}
			return GetVMAX3ViewModel();
		}

		private FolderSelectionViewModel GetVMAXLegacyViewModel()
		{
			return new FolderSelectionViewModel
			{
				HeaderText = Strings.GetString(283),
				ParagraphOneText = Strings.GetString(304),
				ParagraphTwoAText = Strings.GetString(286),
				ParagraphTwoBText = Strings.GetString(289),
				BackButtonText = Strings.GetString(322),
				CurrentType = CollectionType.VMAX_1_2,
				IsLegacy = true,
				BackAction = delegate
				{
					AppRunner.ResetCollectorProcess();
					AppRunner.ProceedToCollectionProcess(CollectionType.VMAXPowerMax);
				}
			};
		}

		private FolderSelectionViewModel GetVMAX3ViewModel()
		{
			return new FolderSelectionViewModel
			{
				HeaderText = Strings.GetString(282),
				ParagraphOneText = Strings.GetString(303),
				ParagraphTwoAText = Strings.GetString(285),
				ParagraphTwoBText = string.Format(Strings.GetString(288), "https://support.collector.example/hc/en-us/articles/360016441354"),
				BackButtonText = Strings.GetString(322),
				CurrentType = CollectionType.VMAX_1_2,
				IsLegacy = false,
				BackAction = delegate
				{
					AppRunner.ResetCollectorProcess();
					AppRunner.ProceedToCollectionProcess(CollectionType.VMAXPowerMax);
				}
			};
		}

		private FolderSelectionViewModel GetNetworkerViewModel()
		{
			return new FolderSelectionViewModel
			{
				HeaderText = Strings.GetString(281),
				ParagraphOneText = Strings.GetString(292),
				ParagraphTwoAText = string.Format(Strings.GetString(296), "https://support.collector.example/hc/en-us/sections/360012122853"),
				BackButtonText = Strings.GetString(322),
				CurrentType = CollectionType.Networker
			};
		}

		private FolderSelectionViewModel GetNetbackupViewModel()
		{
			return new FolderSelectionViewModel
			{
				HeaderText = Strings.GetString(281),
				ParagraphOneText = Strings.GetString(292),
				ParagraphTwoAText = string.Format(Strings.GetString(295), "https://support.collector.example/hc/en-us/articles/360004137374"),
				BackButtonText = Strings.GetString(322),
				CurrentType = CollectionType.Netbackup
			};
		}

		private FolderSelectionViewModel GetTSMViewModel()
		{
			return new FolderSelectionViewModel
			{
				HeaderText = Strings.GetString(281),
				ParagraphOneText = Strings.GetString(292),
				ParagraphTwoAText = string.Format(Strings.GetString(297), "https://support.collector.example/hc/en-us/articles/360006447893"),
				BackButtonText = Strings.GetString(322),
				CurrentType = CollectionType.TSM
			};
		}

		/// <summary>
		/// FileTypeOne stays unset, so ProcessSelectedFolder skips its mixed-type check and
		/// GoNextStep keeps every file for Hitachi.
		/// </summary>
		private FolderSelectionViewModel GetHitachiViewModel()
		{
			FolderSelectionViewModel folderSelectionViewModel = new FolderSelectionViewModel();
			folderSelectionViewModel.ConfPerfHeaderText = new NotifyObject<string>
			{
				Value = Strings.GetString(271)
			};
			folderSelectionViewModel.ParagraphOneZipCsvText = new NotifyObject<string>
			{
				Value = Strings.GetString(294)
			};
			folderSelectionViewModel.CurrentType = CollectionType.Hitachi;
			folderSelectionViewModel.MultiFileTypes = true;
			folderSelectionViewModel.FileTypeTwo = ".csv";
			return folderSelectionViewModel;
		}

		/// <summary>
		/// The default arm lets every other type list several folders.
		/// </summary>
		private bool CanSelectMultipleFolders(CollectionType type)
		{
			return type switch
			{
				CollectionType.ClariionVNX => false,
				CollectionType.VMAX_1_2 => false,
				_ => true,
			};
		}

		/// <summary>
		/// A compound entry such as ".ttp.gz" is matched by joining a name's last two extensions.
		/// The fallback of one empty string makes the scans accept any extension, since they also
		/// test for "".
		/// </summary>
		private string[] GetValidFileTypes(CollectionType type, bool isLegacy)
		{
			return type switch
			{
				CollectionType.ClariionVNX => new string[2] { ".nar", ".naz" },
				CollectionType.Hitachi => new string[2] { ".csv", ".zip" },
				CollectionType.VMAX_1_2 => isLegacy ? new string[4] { ".ttp", ".ttp.gz", ".btp", ".btp.gz" } : new string[1] { ".zip" },
				CollectionType.Networker => new string[1] { ".out" },
				CollectionType.Netbackup => new string[1] { ".out" },
				CollectionType.TSM => new string[1] { ".out" },
				_ => new string[1] { "" },
			};
		}

		/// <summary>
		/// Networker and Netbackup folders are refused in ProcessSelectedFolder if they hold any
		/// subdirectory.
		/// </summary>
		private bool CanHaveChildDirectories(CollectionType type)
		{
			if (type != CollectionType.Networker && type != CollectionType.Netbackup)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The result becomes the search pattern prefix + ".*", e.g. "quick_*.*" for Netbackup;
		/// unlisted types use "*.*".
		/// </summary>
		private string GetValidFilePrefix(CollectionType type)
		{
			string result;
			switch (type)
			{
			default:
				result = "*";
				break;
			case CollectionType.Netbackup:
				result = "quick_*";
				break;
			case CollectionType.Networker:
				result = "nwquick_*";
				break;
			case CollectionType.TSM:
				result = "LO_TSM_*";
				break;
			}
			return result;
		}

		/// <summary>
		/// An empty result, such as a cancelled dialog, does nothing; otherwise the path gets the
		/// same check as a typed one.
		/// </summary>
		private void FolderSelection()
		{
			string selectedFolder = UtilityHelper.OpenFolderDialog();
			if (!string.IsNullOrEmpty(selectedFolder))
			{
				ApplySelectedFolder(selectedFolder);
			}
		}

		/// <summary>
		/// A file passes if its last extension, its last two joined (for "x.ttp.gz", ".ttp" + ".gz"
		/// = ".ttp.gz"), or an empty entry is in fileTypes. Only the top directory is searched.
		/// </summary>
		private List<string> GetFilesInDirectory(string path, string[] fileTypes, string filePrefix)
		{
			return (from s in Directory.GetFiles(path, $"{filePrefix}.*", SearchOption.TopDirectoryOnly)
				where fileTypes.Contains(Path.GetExtension(s)) || fileTypes.Contains(Path.GetExtension(Path.GetFileNameWithoutExtension(s)) + Path.GetExtension(s)) || fileTypes.Contains("")
				select s).ToList();
		}

		/// <summary>
		/// Same filter as GetFilesInDirectory, but built from FileInfo so each entry carries its
		/// byte length for the zero-size filter.
		/// </summary>
		private List<Files> GetFileInfoInDirectory(string path, string[] fileTypes, string filePrefix)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(path);
			return (from f in directoryInfo.EnumerateFiles($"{filePrefix}.*", SearchOption.TopDirectoryOnly)
				where fileTypes.Contains(f.Extension) || fileTypes.Contains(Path.GetExtension(Path.GetFileNameWithoutExtension(f.Name)) + f.Extension) || fileTypes.Contains("")
				select new Files
				{
					FilePath = f.FullName,
					FileSize = f.Length
				}).ToList();
		}

		/// <summary>
		/// Used for Hitachi. Files are gathered only when exactly one root file path contains
		/// "AllConf.csv". With performance collection the first *LDEVEachOfCU_dat directory must
		/// also hold more than one file matching the prefix pattern. Otherwise the list comes back
		/// empty.
		/// </summary>
		private List<string> GetCsvZipFilesInDirectory(string rootPath, string[] fileTypes, string filePrefix)
		{
			List<string> files = new List<string>();
			List<string> ldevDirectories = Directory.GetDirectories(rootPath, "*LDEVEachOfCU_dat", SearchOption.TopDirectoryOnly).ToList();
			int count = (from s in Directory.GetFiles(rootPath)
				where s.Contains("AllConf.csv")
				select s).ToList().Count;
			if (AppRunner.Settings.WithPerformanceCollection)
			{
				if (ldevDirectories.Count > 0 && Directory.GetFiles(ldevDirectories[0], $"{filePrefix}.*", SearchOption.TopDirectoryOnly).ToList().Count > 1 && count == 1)
				{
					GetFilesList(rootPath, filePrefix, fileTypes, files);
					foreach (string ldevDirectory in ldevDirectories)
					{
						GetFilesList(ldevDirectory, filePrefix, fileTypes, files);
					}
					// The root-level and LDEVEachOfCU_dat files are recorded in the data context
					// together.
					AddOrUpdateDataContextForSelectedFilePath(files);
				}
			}
			else if (count == 1)
			{
				GetFilesList(rootPath, filePrefix, fileTypes, files);
				foreach (string ldevDirectory in ldevDirectories)
				{
					GetFilesList(ldevDirectory, filePrefix, fileTypes, files);
				}
				AddOrUpdateDataContextForSelectedFilePath(files);
			}
			return files;
		}

		/// <summary>
		/// Appends to fileList instead of returning, so several directories feed one list.
		/// Extensions are lowercased before matching. Without performance collection only files
		/// named exactly AllConf.csv are kept, even inside the LDEV directories.
		/// </summary>
		private void GetFilesList(string rootPath, string filePrefix, string[] fileTypes, List<string> fileList)
		{
			foreach (string item in Directory.GetFiles(rootPath, $"{filePrefix}.*", SearchOption.TopDirectoryOnly).ToList())
			{
				if (fileTypes.Contains(Path.GetExtension(item).ToLower()))
				{
					if (AppRunner.Settings.WithPerformanceCollection)
					{
						fileList.Add(item);
					}
					else if (Path.GetFileName(item) == "AllConf.csv")
					{
						fileList.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// name is the FolderAttribs given as the remove command's parameter. Its paths leave the
		/// data context before the entry leaves the list, and the list box is refreshed by hand.
		/// </summary>
		private void RemoveSelectedFolder(object name)
		{
			RemoveSelectedPathFromDataContext((FolderAttribs)name);
			_viewModel.FolderAttribs.Remove((FolderAttribs)name);
			_folderSelectionController.Panel.lsbFolder.Items.Refresh();
		}

		/// <summary>
		/// Builds fresh FolderAttribs copies for the next step. When FileTypeOne is set, each
		/// folder keeps only files ending, case-insensitively, in the type it was checked for; a
		/// ClariionVNX folder with IsFileTypeOneChecked true keeps its .nar files.
		/// </summary>
		private void GoNextStep(FolderSelectionViewModel viewModel)
		{
			AppRunner.Settings.FolderList = new ObservableCollection<FolderAttribs>(viewModel.FolderAttribs.Select((FolderAttribs s) => new FolderAttribs
			{
				FileCountString = s.FileCountString,
				FilesInFolderDirectory = new List<Files>(from w in s.FilesInFolderDirectory
					where _viewModel.FileTypeOne == null || w.FilePath.EndsWith(s.IsFileTypeOneChecked ? _viewModel.FileTypeOne : _viewModel.FileTypeTwo, StringComparison.InvariantCultureIgnoreCase)
					select w into fi
					select fi),
				FolderPath = s.FolderPath,
				RemoveButtonAction = s.RemoveButtonAction,
				RemoveButtonText = s.RemoveButtonText
			}));
			_folderSelectionController.GoNext();
		}

		/// <summary>
		/// Typed and dialog paths both land here; a directory that does not exist shows an error
		/// and changes nothing.
		/// </summary>
		private void ApplySelectedFolder(string path)
		{
			if (!Directory.Exists(path))
			{
				AppRunner.DisplayErrorMessage(Strings.GetString(278), Strings.GetString(279));
			}
			else
			{
				ProcessSelectedFolder(path);
			}
		}

		private void ProcessSelectedFolder(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			// Checked before anything is saved, so a refused folder does not become
			// PreviousFolder.
			if (!CanHaveChildDirectories(_viewModel.CurrentType) && Directory.GetDirectories(path).Count() > 0)
			{
				AppRunner.DisplayErrorMessage(Strings.GetString(299), Strings.GetString(300));
				return;
			}
			// Saved before scanning, so the folder is remembered even if it holds no matching
			// files.
			Settings.Default.PreviousFolder = path;
			Settings.Default.Save();
			FolderAttribs folder = new FolderAttribs();
			folder.FolderPath = path;
			string[] validFileTypes = GetValidFileTypes(_viewModel.CurrentType, _viewModel.IsLegacy);
			string validFilePrefix = GetValidFilePrefix(_viewModel.CurrentType);
			// With this toggle on, non-Hitachi scans capture file sizes and ApplyFileSizeFilter
			// may drop empty files.
			bool zeroFileSizeFilterOn = _targetManager.IsFeatureToggleEnabled("2019-12-11_LO-11433_ZERO_FILE_SIZE_FILTER");
			if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
			{
				// The Hitachi scan writes its paths into the data context itself, and its Files
				// entries carry no size.
				folder.FilesInFolderDirectory = GetCsvZipFilesInDirectory(path, validFileTypes, validFilePrefix).Select((string s) => new Files
				{
					FilePath = s
				}).ToList();
			}
			else
			{
				if (zeroFileSizeFilterOn)
				{
					folder.FilesInFolderDirectory = GetFileInfoInDirectory(path, validFileTypes, validFilePrefix);
				}
				else
				{
					folder.FilesInFolderDirectory = (from s in GetFilesInDirectory(path, validFileTypes, validFilePrefix)
						select new Files
						{
							FilePath = s
						}).ToList();
				}
			}
			if (zeroFileSizeFilterOn)
			{
				ApplyFileSizeFilter(folder);
			}
			// An empty folder, including one emptied by the size filter, ends with a notice; the
			// typed path is still cleared below.
			if (folder.TotalFileCount < 1)
			{
				AppRunner.NoFilesDetected(path);
			}
			else if (_viewModel.FileTypeOne != null)
			{
				// Finds the first file of each type by case-insensitive suffix; either may be
				// null.
				Files firstOfTypeOne = folder.FilesInFolderDirectory.Where((Files w) => w.FilePath.EndsWith(_viewModel.FileTypeOne, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
				Files firstOfTypeTwo = folder.FilesInFolderDirectory.Where((Files w) => w.FilePath.EndsWith(_viewModel.FileTypeTwo, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
				// Both types present means a mixed folder: kept for Hitachi, refused with an error
				// for any other type.
				if (firstOfTypeOne != null && firstOfTypeTwo != null)
				{
					if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
					{
						UpdateSelectedFolder(folder);
					}
					else
					{
						AppRunner.DisplayErrorMessage("Invalid Selection", "Please only select a folder with ONLY " + _viewModel.FileTypeOne + " or " + _viewModel.FileTypeTwo + ". We do not allow mixed file types.");
					}
				}
				else
				{
					// One type or neither: the flag records whether type-one files were found,
					// which picks the GoNextStep filter and the count label.
					folder.IsFileTypeOneChecked = firstOfTypeOne != null;
					UpdateSelectedFolder(folder);
				}
			}
			else
			{
				UpdateSelectedFolder(folder);
			}
			// Clearing the typed path disables Apply until a new one is entered.
			_viewModel.CurrentFolderPath = "";
			_folderSelectionController.Panel.lsbFolder.Items.Refresh();
		}

		/// <summary>
		/// Only ClariionVNX drops zero-length files; other types pass through unchanged.
		/// </summary>
		private void ApplyFileSizeFilter(FolderAttribs folder)
		{
			if (_viewModel.CurrentType == CollectionType.ClariionVNX)
			{
				folder.FilesInFolderDirectory = (from w in folder.FilesInFolderDirectory
					where w.FileSize > 0
					select w).ToList();
			}
		}

		/// <summary>
		/// Sets up the remove button, then trims, stores and labels the folder per type. A VNX
		/// early return leaves the folder out of both the list and the data context.
		/// </summary>
		private void UpdateSelectedFolder(FolderAttribs folder)
		{
			folder.RemoveButtonText = Strings.GetString(333);
			folder.RemoveButtonAction = new RelayCommand(delegate(object param)
			{
				RemoveSelectedFolder(param);
			});
			folder.ShowMultiFileTypes = false;
			switch (_viewModel.CurrentType)
			{
			case CollectionType.ClariionVNX:
			{
				// With this toggle on, VNX files are limited to a seven-day window starting from
				// the earliest parseable file time.
				if (_targetManager.IsFeatureToggleEnabled("VNX_FILE_LIMIT"))
				{
					// Names whose time cannot be parsed come back as DateTime.MinValue and are
					// dropped; the rest are sorted by time.
					List<(string Name, DateTime Time)> source = (from o in (from s in folder.FilesInFolderDirectory
							select (Name: s.FilePath, Time: GetDateFromVnxPath(s.FilePath)) into s
							orderby s.Time
							select s).ToList()
						where o.Time != DateTime.MinValue
						orderby o.Time
						select o).ToList();
					if (source.Count == 0)
					{
						AppRunner.NoFilesDetected(folder.FolderPath);
						return;
					}
					DateTime dayOne = source.FirstOrDefault().Time;
					// Keeps files from dayOne's calendar date up to, but not including, seven days
					// later. If dayOne is day 1 at 23:00, a file on day 7 at 23:59 stays and one
					// on day 8 at 00:00 is left out. The query is deferred and is evaluated again
					// each time it is read below.
					IEnumerable<(DateTime Time, Files Value)> enumerable = from w in source
						where w.Time.Date >= dayOne.Date && w.Time.Date < dayOne.AddDays(7.0).Date
						select (w.Time, new Files
						{
							FilePath = w.Name
						});
					// Any original file outside the window, unparseable names included, triggers
					// the prompt, and a "no" returns without adding the folder. With nothing
					// outside, the window already equals the full set.
					if (folder.FilesInFolderDirectory.Select((Files s) => s.FilePath).Except(enumerable.Select(((DateTime Time, Files Value) s) => s.Value.FilePath)).Any())
					{
						(string Name, DateTime Time) lastDate = source.Last();
						// The time zone shown in the prompt is read from the first file inside the
						// window.
						string timeZone = GetTimeZoneFromVnxPath(enumerable.FirstOrDefault().Value.FilePath);
						if (!DateRangeTooLarge(dayOne, lastDate.Time, timeZone))
						{
							return;
						}
					}
					folder.FilesInFolderDirectory = enumerable.Select(((DateTime Time, Files Value) s) => s.Value).ToList();
				}
				FolderProcess(folder);
				if (folder.IsFileTypeOneChecked)
				{
					folder.FileCountString = string.Format(Strings.GetString(273), folder.TotalFileCount);
				}
				else
				{
					folder.FileCountString = $"{folder.TotalFileCount} NAZ files";
				}
				break;
			}
			// These types add the folder unchanged and differ only in the count text; IsLegacy
			// picks the VMAX label.
			case CollectionType.VMAX_1_2:
				FolderProcess(folder);
				if (_viewModel.IsLegacy)
				{
					folder.FileCountString = string.Format(Strings.GetString(277), folder.TotalFileCount);
				}
				else
				{
					folder.FileCountString = string.Format(Strings.GetString(276), folder.TotalFileCount);
				}
				break;
			case CollectionType.Networker:
			case CollectionType.Netbackup:
			case CollectionType.TSM:
				FolderProcess(folder);
				folder.FileCountString = string.Format(Strings.GetString(274), folder.TotalFileCount);
				break;
			case CollectionType.Hitachi:
				FolderProcess(folder);
				if (folder.IsFileTypeOneChecked)
				{
					folder.FileCountString = string.Format(Strings.GetString(275), folder.TotalFileCount);
				}
				else
				{
					folder.FileCountString = $"{folder.TotalFileCount} files";
				}
				break;
			}
		}

		private bool DateRangeTooLarge(DateTime startDate, DateTime endDate, string timeZone)
		{
			// The prompt offers the first maxDays days from startDate. Its answer decides whether the
			// trimmed set is kept.
			int maxDays = 7;
			// The message splits this span into Days and Hours: a start at 08:00 and an end nine
			// days later at 12:00 shows 9 days 4 hours.
			TimeSpan timeSpan = endDate - startDate;
			return AppRunner.DisplayWarningMessage("Performance Data Collection too large", $"7 consecutive days of performance data is supported by the GartaTro Collector. The duration of data within the folder selected is {timeSpan.Days} days {timeSpan.Hours} hours between start timestamp {Helpers.ConvertDateTimeToString(startDate, true)} and end timestamp {Helpers.ConvertDateTimeToString(endDate, true)} ({timeZone})" + "\n\nIf you continue the first 7 days from " + Helpers.ConvertDateTimeToString(startDate, true) + " to " + Helpers.ConvertDateTimeToString(startDate.AddDays(maxDays), true) + " will be uploaded. Do you want to continue? (yes / no)");
		}

		/// <summary>
		/// Reads from the end of a name split on '_': the third-to-last part is the date text and
		/// the second-to-last is hh-mm-ss. For a name like a_b_D_10-20-30_P05-30, DateTime.TryParse
		/// gets "D 10:20:30" under the current culture. Any failure logs a warning and returns
		/// DateTime.MinValue, which callers treat as no date.
		/// </summary>
		private DateTime GetDateFromVnxPath(string path)
		{
			string[] parts = Path.GetFileNameWithoutExtension(path).Split('_');
			if (parts.Length < 5)
			{
				AppRunner.Trace.Warn("Filename: " + path + " does not have 5 minimum parts");
				return DateTime.MinValue;
			}
			string[] timeParts = parts[parts.Length - 2].Split('-');
			if (timeParts.Length < 3)
			{
				AppRunner.Trace.Warn($"Filename: {path}, position: {parts.Length - 2} (time) does not have 3 minimum parts");
				return DateTime.MinValue;
			}
			if (DateTime.TryParse(parts[parts.Length - 3] + " " + timeParts[0] + ":" + timeParts[1] + ":" + timeParts[2], out var result))
			{
				return result;
			}
			AppRunner.Trace.Warn("Filename: " + path + " error when parsing Date and Time");
			return DateTime.MinValue;
		}

		private string GetTimeZoneFromVnxPath(string path)
		{
			// Like the date, this reads from the end: the last '_' part. Its leading letter
			// picks the sign: "P05-30" becomes "+05:30", and any other letter gives "-".
			string[] parts = Path.GetFileNameWithoutExtension(path).Split('_');
			string[] offsetParts = parts[parts.Length - 1].Split('-');
			return $"{((offsetParts[0].Substring(0, 1) == "P") ? "+" : "-")}{offsetParts[0].Substring(1, offsetParts[0].Count() - 1)}:{offsetParts[1]}";
		}

		private void FolderProcess(FolderAttribs folder)
		{
			// Non-Hitachi paths are registered only once the folder is accepted and filtered.
			if (AppRunner.Settings.CurrentCollectionType != CollectionType.Hitachi)
			{
				AddOrUpdateDataContextForSelectedFilePath(folder.FilesInFolderDirectory.Select((Files x) => x.FilePath).ToList());
			}
			// Types for which FolderSelectionHelper.CanHaveMultipleFolders is false replace the
			// first entry instead of appending, so a new choice overrides the old one.
			if (!FolderSelectionHelper.CanHaveMultipleFolders(_viewModel.CurrentType) && _viewModel.FolderAttribs.Count > 0)
			{
				_viewModel.FolderAttribs[0] = folder;
			}
			else
			{
				_viewModel.FolderAttribs.Add(folder);
			}
		}

		/// <summary>
		/// Stale entries are pruned first, so only files that still exist carry over. The new paths
		/// come ahead of the old ones.
		/// </summary>
		private void AddOrUpdateDataContextForSelectedFilePath(List<string> selectedFiles)
		{
			RemoveInvalidPathAlreadyExists();
			List<string> fromDataContextList = DataContexHelper.GetFromDataContextList<string>("FilePath");
			// filePaths is a copy of selectedFiles. Entries already in the data context are
			// appended to the copy before it is stored.
			List<string> filePaths = new List<string>(selectedFiles);
			if (fromDataContextList != null)
			{
				filePaths.AddRange(fromDataContextList);
			}
			DataContexHelper.AddOrUpdateToDataContext("FilePath", filePaths);
		}

		/// <summary>
		/// Null or empty entries are kept. The list is written back only when something was
		/// removed.
		/// </summary>
		private void RemoveInvalidPathAlreadyExists()
		{
			List<string> fromDataContextList = DataContexHelper.GetFromDataContextList<string>("FilePath");
			if (fromDataContextList != null && fromDataContextList.Count > 0)
			{
				if (fromDataContextList.RemoveAll((string item) => !string.IsNullOrEmpty(item) && !File.Exists(item)) > 0)
				{
					DataContexHelper.AddOrUpdateToDataContext("FilePath", fromDataContextList);
				}
			}
		}

		/// <summary>
		/// List.Remove drops one occurrence per file path. The list is written back even when
		/// nothing matched.
		/// </summary>
		private void RemoveSelectedPathFromDataContext(object objectValue)
		{
			FolderAttribs folderAttribs = (FolderAttribs)objectValue;
			List<string> fromDataContextList = DataContexHelper.GetFromDataContextList<string>("FilePath");
			if (folderAttribs.FilesInFolderDirectory.ToList().Count > 0)
			{
				foreach (Files item in folderAttribs.FilesInFolderDirectory)
				{
					if (fromDataContextList != null && fromDataContextList.Count > 0)
					{
						fromDataContextList.Remove(item.FilePath);
					}
				}
			}
			DataContexHelper.AddOrUpdateToDataContext("FilePath", fromDataContextList);
		}
	}
}
