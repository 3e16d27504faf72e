/*
 * Builds the file-check screen for a Networker or Netbackup collection and updates it as the user
 * picks files. GetViewModel picks the expected file names by collection type and wraps each name
 * in a list entry marked not found. It also fills in the button texts and commands, then keeps the
 * model in _viewModel so later commands act on it. BrowseFiles reads that stored model: a picked
 * file whose name matches an expected entry marks that entry found and is added to the first
 * folder in AppRunner.Settings. The Next command stays disabled until every required entry is
 * marked found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;

namespace SeltaRio.Services.Collectors.Common
{
    public class FileValidationServiceV2 : BaseModalService
    {
        private readonly FileValidationControllerV2 _controller;
        /// <summary>
        /// Set only at the end of GetViewModel and read by BrowseFiles and the Next command's
        /// check, so GetViewModel must run before either; until then the field holds null.
        /// </summary>
        private FileValidationViewModel _viewModel;

        public FileValidationServiceV2(FileValidationControllerV2 controller)
        {
            _controller = controller;
        }

        public FileValidationViewModel GetViewModel(CollectionType collectionType)
        {
            // Only Networker and Netbackup get expected file lists here; any other collection type
            // gets a bare model with no lists filled in by this service.
            var viewModel = collectionType == CollectionType.Networker
                ? GetNetworkerViewModel()
                : collectionType == CollectionType.Netbackup ? GetNetbackupViewModel() : new FileValidationViewModel();

            //user interface components
            viewModel.RequiredFilesTitle = "Required Files*";
            viewModel.OptionalFilesTitle = "Optional Files";
            viewModel.BrowseFilesButtonText = "Browse for Files";
            // Every entry was just built with IsFound false, so a non-empty required list always
            // yields the missing-files sentence when the screen is first built.
            viewModel.ParagraphOne = (viewModel.RequiredFilesList.Any(a => a.IsFound == false)
                                         ? "Some required files are missing. To select the files, click \"Browse for Files.\""
                                         : "") +
                                     "You may also upload optional files for more insight.";
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.NEXT);
            viewModel.BackButtonText =
                Strings.GetString(Strings
                    .StringIndex.BACK);
            viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL);

            //user interface actions
            viewModel.BackButtonAction = new RelayCommand(x => { _controller.GoBack(); });
            viewModel.CancelButtonAction =
                new RelayCommand(x =>
                    AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true));
            viewModel.NextButtonAction = new RelayCommand(w => _viewModel.RequiredFilesList.Count(r => !r.IsFound) == 0,
                x => { _controller.GoNext(); });
            viewModel.BrowseFilesButtonAction = new RelayCommand(x => { BrowseFiles(); });

            _viewModel = viewModel;
            return viewModel;
        }

        private void GoNext()
        {
            _controller.GoNext();
        }

        #region Private Methods

        #region Collection Type Files ViewModel

        private FileValidationViewModel GetNetworkerViewModel()
        {
            var viewModel = new FileValidationViewModel
            {
                RequiredFilesList = BuildList(GetListOfFilesRequiredNetworker()),
                OptionalFilesList = BuildList(GetListOfFilesOptionalNetworker())
            };
            return viewModel;
        }

        private FileValidationViewModel GetNetbackupViewModel()
        {
            var viewModel = new FileValidationViewModel
            {
                RequiredFilesList = BuildList(GetListOfFilesRequiredNetbackup()),
                OptionalFilesList = BuildList(GetListOfFilesOptionalNetbackup())
            };
            return viewModel;
        }

        #endregion Collection Type Files ViewModel

        /// <summary>
        /// Wraps each name in a new entry with IsFound and IsRequired false and keeps the input
        /// order. The iterator passed in is enumerated once here, so each model gets its own fresh
        /// entries.
        /// </summary>
        private ObservableCollection<FileValidationListViewModel> BuildList(IEnumerable<string> list)
        {
            var fileList = new ObservableCollection<FileValidationListViewModel>();

            foreach (var file in list)
            {
                var fileSettings = new FileValidationListViewModel
                {
                    IsFound = false, IsRequired = false,
                    FileName = file
                };
                fileList.Add(fileSettings);
            }

            return fileList;
        }

        /// <summary>
        /// Both supported collection types allow only the "out" extension, which matches every
        /// expected name below. Any other type gets an empty list, which is passed to the dialog
        /// unchanged.
        /// </summary>
        private List<string> GetValidFileTypes(CollectionType collectionType)
        {
            var validFileTypes = new List<string>();
            if (collectionType == CollectionType.Networker || collectionType == CollectionType.Netbackup)
                validFileTypes.Add("out");
            return validFileTypes;
        }

        private void BrowseFiles()
        {
            var validFileTypes = GetValidFileTypes(AppRunner.Settings.CurrentCollectionType);

            var files = UtilityHelper.OpenFileDialog(true, validFileTypes);
            // An empty selection leaves the model and the folder list as they were.
            if (files.Length <= 0)
                return;

            foreach (var file in files)
            {
                // Reads the first entry of FolderList, so at least one folder must exist. A path
                // that is already recorded is skipped, so picking the same file again adds no
                // duplicate.
                if (AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Any(a => a.FilePath == file)) continue;

                // Matching uses only the file name, compared case-sensitively, so a file from any
                // directory counts. The optional list is checked first, and a picked file whose
                // name is in neither list is ignored and not recorded.
                if (_viewModel.OptionalFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                {
                    _viewModel.OptionalFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file))
                        .IsFound = true;
                    AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files {FilePath = file});
                }
                else if (_viewModel.RequiredFilesList.Any(w => w.FileName == Path.GetFileName(file)))
                {
                    _viewModel.RequiredFilesList.SingleOrDefault(w => w.FileName == Path.GetFileName(file))
                        .IsFound = true;
                    AppRunner.Settings.FolderList[0].FilesInFolderDirectory.Add(new Files {FilePath = file});
                }
            }

            // Runs once after all picked files are handled. When no required entry is still
            // missing, the paragraph is replaced with a prompt to continue, including when the
            // required files were found in earlier browses.
            if (_viewModel.RequiredFilesList.Any(a => a.IsFound == false) == false)
            {
                _viewModel.IsErrored = true;
                _viewModel.ParagraphOne = "You may also upload optional files for more insight, or click \"Next\" to continue.";
            }
        }

        #region Files Lists

        /// <summary>
        /// Each name is yielded lazily and must equal the picked file's name exactly to mark its
        /// entry found. The Networker required list has 2 names.
        /// </summary>
        private IEnumerable<string> GetListOfFilesRequiredNetworker()
        {
            yield return "nwquick_mminfojobs.out";
            yield return "nwquick_nsradmin.out";
        }

        /// <summary>
        /// The 12 optional Networker names share none with the required list, so each picked name
        /// can match at most one entry.
        /// </summary>
        private IEnumerable<string> GetListOfFilesOptionalNetworker()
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
        /// Netbackup requires 5 names. The Next button stays disabled until all 5 have been picked,
        /// in one browse or across several.
        /// </summary>
        private IEnumerable<string> GetListOfFilesRequiredNetbackup()
        {
            yield return "quick_date.out";
            yield return "quick_timezone.out";
            yield return "quick_hostname.out";
            yield return "quick_bpconfig.out";
            yield return "quick_bpgetconfig.out";
        }

        /// <summary>
        /// The 40 optional Netbackup names share none with the required ones. Picking any of them
        /// marks it found but has no effect on whether Next is enabled.
        /// </summary>
        private IEnumerable<string> GetListOfFilesOptionalNetbackup()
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

        #endregion Files Lists

        #endregion Private Methods
    }
}
