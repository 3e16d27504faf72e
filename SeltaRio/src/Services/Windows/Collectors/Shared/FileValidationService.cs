/*
 * Builds the file-check step of a collector run and reacts to the user picking files. GetViewModel
 * picks fixed lists of required and optional output file names by collection type and wraps each
 * name in a not-yet-found entry. It wires the buttons to the controller and stores the model in
 * _viewModel. BrowseFiles and the Next command's can-run check both read that field, so
 * GetViewModel must run first. Picked files that match a listed name mark that entry found and are
 * added to the first folder's file list in AppRunner.Settings, which is shared with the rest of
 * the collector process.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SeltaRio.Services.Windows.Collectors.Shared
{
    public class FileValidationService : BaseModalService
    {
        FileValidationController _controller;
        /// <summary>
        /// Holds the model last returned by GetViewModel; a later call replaces it, and the
        /// commands and BrowseFiles act on that newer model.
        /// </summary>
        FileValidationViewModel _viewModel;

        public FileValidationService(FileValidationController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Networker and Netbackup get their own name lists; any other type gets a bare new model,
        /// so its lists are whatever that model's constructor provides. The shared texts and
        /// commands are then set the same way for every type.
        /// </summary>
        public FileValidationViewModel GetViewModel(CollectionType collectionType)
        {
            FileValidationViewModel viewModel;
            switch (collectionType)
            {
                case (CollectionType.Networker):
                    viewModel = GetNetworkerViewModel();
                    break;
                case (CollectionType.Netbackup):
                    viewModel = GetNetbackupViewModel();
                    break;
                default:
                    viewModel = new FileValidationViewModel();
                    break;
            }
            viewModel.RequiredFilesTitle = "Required Files*";
            viewModel.OptionalFilesTitle = "Optional Files";
            viewModel.BrowseFilesButtonText = "Browse for Files";
            // The missing-files sentence is added only while some required entry has IsFound
            // false. Because BuildList starts every entry as not found, a fresh Networker or
            // Netbackup model always gets it.
            viewModel.ParagraphOne = (viewModel.RequiredFilesList.Any(a => a.IsFound == false) ? "Some required files are missing. To select the files, click \"Browse for Files.\"" : "") 
                + "You may also upload optional files for more insight.";
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.next);
            viewModel.BackButtonText = Strings.GetString(Strings.StringIndex.back);
            viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.cancel);
            viewModel.BackButtonAction = new RelayCommand(a => _controller.GoBack());
            viewModel.CancelButtonAction = new RelayCommand(a => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            // The first lambda is the can-run check. It reads the _viewModel field rather than the
            // local, which works because the field is set just below, before any command can be
            // invoked.
            viewModel.NextButtonAction = new RelayCommand(a => _viewModel.RequiredFilesList.Where(w => w.IsFound == false).Count() == 0, a => _controller.GoNext(false));
            viewModel.BrowseFilesButtonAction = new RelayCommand(a => BrowseFiles());
            _viewModel = viewModel;
            return viewModel;
        }

        void GoNext()
        {
            _controller.GoNext(false);
        }

        FileValidationViewModel GetNetworkerViewModel()
        {
            FileValidationViewModel viewModel = new FileValidationViewModel()
            {
                RequiredFilesList = BuildList(GetListOfFilesRequiredNetworker()),
                OptionalFilesList = BuildList(GetListOfFilesOptionalNetworker())
            };
            return viewModel;
        }

        FileValidationViewModel GetNetbackupViewModel()
        {
            FileValidationViewModel viewModel = new FileValidationViewModel()
            {
                RequiredFilesList = BuildList(GetListOfFilesRequiredNetbackup()),
                OptionalFilesList = BuildList(GetListOfFilesOptionalNetbackup())
            };
            return viewModel;
        }

        /// <summary>
        /// Keeps the order of the names given. Whether an entry counts toward enabling Next depends
        /// only on which list it is put into, not on its IsRequired value.
        /// </summary>
        ObservableCollection<FileValidationListViewModel> BuildList(IEnumerable<string> list)
        {
            ObservableCollection<FileValidationListViewModel> fileList = new ObservableCollection<FileValidationListViewModel>();

            foreach(string fileName in list)
            {
                FileValidationListViewModel file = new FileValidationListViewModel()
                {
                    IsFound = false,
                    IsRequired = false,
                    FileName = fileName
                };
                fileList.Add(file);
            }
            return fileList;
        }

        /// <summary>
        /// Only Networker and Netbackup get the "out" extension; every other type passes an empty
        /// list to the file dialog.
        /// </summary>
        List<string> GetValidFileTypes(CollectionType collectionType)
        {
            List<string> fileTypeList = new List<string>();
            if (collectionType == CollectionType.Networker || collectionType == CollectionType.Netbackup)
            {
                fileTypeList.Add("out");
            }
            return fileTypeList;
        }

        void BrowseFiles()
        {
            List<string> fileTypes = GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);
            // Multi-select is on, so the user can mark many entries in one pass.
            var selectedFiles = UtilityHelper.OpenFileDialog(allowMultiFile: true, fileTypes, "*");
            if (selectedFiles.Length > 0)
            {
                foreach (var file in selectedFiles)
                {
                    // Compares full paths, so re-picking the same file does nothing. Picking a
                    // same-named file from another folder passes this check and is recorded again.
                    // FolderList must hold at least one folder.
                    if (!AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Any(a => a.FilePath == file))
                    {
                        // Matches on the bare file name with exact, case-sensitive equality.
                        // Optional names are checked first, so a name in both lists would mark
                        // only the optional entry. For example, picking C:\logs\quick_date.out
                        // during a Netbackup run skips the optional branch. It marks the required
                        // quick_date.out entry found and appends the full path. A file whose name
                        // is in neither list is ignored and not recorded.
                        if (_viewModel.OptionalFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                        {
                            _viewModel.OptionalFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file)).IsFound = true;
                            AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files() { FilePath = file });
                        }
                        else if (_viewModel.RequiredFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                        {
                            _viewModel.RequiredFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file)).IsFound = true;
                            AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files() { FilePath = file });
                        }
                    }
                }
                // Runs after each browse, and only once every required entry is found; it sets
                // IsErrored and swaps in the continue text. While files are still missing, the
                // paragraph set in GetViewModel stays unchanged.
                if (!_viewModel.RequiredFilesList.Any(a => a.IsFound == false))
                {
                    _viewModel.IsErrored = true;
                    _viewModel.ParagraphOne = "You may also upload optional files for more insight, or click \"Next\" to continue.";
                }
            }
        }

        /// <summary>
        /// These names must match the picked files' names exactly, extension included; the sequence
        /// is enumerated once, by BuildList.
        /// </summary>
        IEnumerable<string> GetListOfFilesRequiredNetworker()
        {
            yield return "nwquick_mminfojobs.out";
            yield return "nwquick_nsradmin.out";
        }

        /// <summary>
        /// Networker needs only two files; the rest here are optional, and finding them does not
        /// affect the Next button.
        /// </summary>
        IEnumerable<string> GetListOfFilesOptionalNetworker()
        {
            yield return "nwquick_date.out";
            yield return "nwquick_timezone.out";
            yield return "nwquick_hostname.out";
            yield return "nwquick_set.out";
            yield return "nwquick_nsrlic.out";
            yield return "nwquick_mminfojobs_long.out";
            yield return "nwquick_mminfomedia.out";
            yield return "nwquick_mminfosummary.out";
            yield return "nwquick_time2.out";
            yield return "nwquick_windowsversion.out";
            yield return "nwquick_scriptVersion.out";
            yield return "nwquick_psversion.out";
        }

        /// <summary>
        /// For Netbackup, Next stays disabled until all five of these have been picked.
        /// </summary>
        IEnumerable<string> GetListOfFilesRequiredNetbackup()
        {
            yield return "quick_date.out";
            yield return "quick_timezone.out";
            yield return "quick_hostname.out";
            yield return "quick_bpconfig.out";
            yield return "quick_bpgetconfig.out";
        }

        /// <summary>
        /// Extra Netbackup outputs the user may add. Any subset, including none, leaves Next's
        /// state unchanged.
        /// </summary>
        IEnumerable<string> GetListOfFilesOptionalNetbackup()
        {
            yield return "quick_bpminlicense.out";
            yield return "quick_bpretlevel.out";
            yield return "quick_bpstulist.out";
            yield return "quick_bpstulist_go.out";
            yield return "quick_bpclient.out";
            yield return "quick_bpplclients.out";
            yield return "quick_bppllist.out";
            yield return "quick_bppllistl.out";
            yield return "quick_bpimagelist.out";
            yield return "quick_bpimmedial.out";
            yield return "quick_bpmedialist.out";
            yield return "quick_bpmedialistsummary.out";
            yield return "quick_vmquery.out";
            yield return "quick_tpconfig.out";
            yield return "quick_tpconfig_virtualmachines.out";
            yield return "quick_tpconfig_diskarrays.out";
            yield return "quick_vmglob.out";
            yield return "quick_vmpool.out";
            yield return "quick_vmoprcmd.out";
            yield return "quick_vmoprcmd_devconfig.out";
            yield return "quick_nbdevquery_listdp.out";
            yield return "quick_nbdevquery_liststs.out";
            yield return "quick_nbdevquery_listdv_pt.out";
            yield return "quick_nbdevquery_listdv_pt_d.out";
            yield return "quick_nbdevquery_listdv_dd.out";
            yield return "quick_nbdevquery_listdv_dd_d.out";
            yield return "quick_nbdevquery_listdv_pd.out";
            yield return "quick_nbdevquery_listdv_pd_d.out";
            yield return "quick_nbdevquery_listdv_ad.out";
            yield return "quick_nbdevquery_listdv_ad_d.out";
            yield return "quick_nbdevquery_listglobals.out";
            yield return "quick_bpdbjobssummary.out";
            yield return "quick_bpdbjobs.out";
            yield return "quick_nbftconfig_listclients.out";
            yield return "quick_nbftconfig_listservers.out";
            yield return "quick_version.out";
            yield return "quick_time2.out";
            yield return "quick_windowsversion.out";
            yield return "quick_scriptVersion.out";
            yield return "quick_psversion.out";
        }
    }
}
