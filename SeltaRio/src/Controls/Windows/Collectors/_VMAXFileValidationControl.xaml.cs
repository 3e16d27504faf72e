/*
 * On the first showing outside update mode, this builds VMAX telemetry validation groups from the
 * files in the first configured folder, then keeps file selections in step with the radio buttons.
 * TargetManager decides whether each file is valid and yields its symId. Valid files are grouped
 * by symId, typed by extension and flagged by solutions-database membership, while failures go
 * into a trailing INVALID FILES group. The _select field carries the wanted legacy type from the
 * build into the radio handlers, which recompute IsSelected for every group.
 */
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Helper.AssetType;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _VMAXFileValidationControl : Base.WizardPanelControl
    {
        /// <summary>
        /// Holds the wanted legacy type. It gets its default on the first build, only the legacy
        /// type radio handlers change it, and it is read by the initial selection and by
        /// UpdateSelected.
        /// </summary>
        private VMAXFileTypes _select;

        public _VMAXFileValidationControl()
        {
            InitializeComponent();
            IsVisibleChanged += VisibilityUpdate;
        }

        private void VisibilityUpdate(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any change that leaves the page not visible (Hidden or Collapsed) returns here.
            if (!(bool)e.NewValue)
            {
                return;
            }

            var _toolbox = TargetManager.Instance;

            var viewModel = (VMAXFileValidationViewModel)DataContext;
            // Results are built only when update mode is off, at least one settings file exists
            // and no results are held yet, so later showings keep the existing groups and the
            // user's selections.
            if (!viewModel.IsVmaxUpdateToggledOn)
            {
                if (AppRunner.Settings.FileList.Count > 0 && viewModel.FileResults.Count == 0)
                {
                    // The first file in FileList is the one passed to every database check below,
                    // including IsSymIdInDb for each telemetry file.
                    var filePath = AppRunner.Settings.FileList[0].FilePath;

                    _toolbox.IsSymapiDbSupported(filePath);

                    // Create
                    var fileResults = viewModel.FileResults;
                    // Files that fail validation gather in this non-selectable group, which is
                    // appended only after all valid groups have been added.
                    var invalidFiles = new VMAXFileValidationResultViewModel()
                    {
                        Id = "INVALID FILES",
                        Files = new System.Collections.Generic.List<VMAXFileValidationFileResult>(),
                        CanSelect = false
                    };

                    // Assign the default file type to select
                    _select = AppRunner.Settings.IsLegacy ? VMAXFileTypes.ttp : VMAXFileTypes.dcf;

                    // Only the first folder's files are scanned, and First throws if FolderList is
                    // empty.
                    foreach (var file in AppRunner.Settings.FolderList.First().FilesInFolderDirectory)
                    {
                        var symId = "";
                        if (_toolbox.IsVmaxTelemetryFileValid(file.FilePath, out symId))
                        {
                            // Create A symid file result node..
                            var fileResult = fileResults.Where(w => w.Id == symId).FirstOrDefault();
                            var newResult = false;
                            if (fileResult == null)
                            {
                                fileResult = new VMAXFileValidationResultViewModel();
                                fileResult.Id = symId;
                                fileResult.CanSelect = true;
                                newResult = true;
                                fileResult.Files = new System.Collections.Generic.List<VMAXFileValidationFileResult>();
                            }

                            var file_result = new VMAXFileValidationFileResult()
                            {
                                FilePath = file.FilePath,
                                FileName = System.IO.Path.GetFileName(file.FilePath),
                                InSolutionsDb = _toolbox.IsSymIdInDb(symId, filePath)
                            };
                            // The type comes from the case-sensitive file ending. In legacy mode,
                            // .ttp or .ttp.gz gives ttp and .btp or .btp.gz gives btp; otherwise
                            // only .dcf.gz gives dcf. Any other name keeps FileType's default
                            // value.
                            if (AppRunner.Settings.IsLegacy)
                            {
                                if (file_result.FileName.EndsWith(".ttp") || file_result.FileName.EndsWith(".ttp.gz"))
                                {
                                    file_result.FileType = VMAXFileTypes.ttp;
                                }
                                else if (file_result.FileName.EndsWith(".btp") || file_result.FileName.EndsWith(".btp.gz"))
                                {
                                    file_result.FileType = VMAXFileTypes.btp;
                                }
                            }
                            else
                            {
                                if (file_result.FileName.EndsWith(".dcf.gz"))
                                {
                                    file_result.FileType = VMAXFileTypes.dcf;
                                }
                            }
                            fileResult.Files.Add(file_result);

                            // A new group is added only after its first file is attached, because
                            // an existing group is already in the collection.
                            if (newResult)
                            {
                                fileResults.Add(fileResult);
                            }
                        }
                        else
                        {
                            invalidFiles.Files.Add(new VMAXFileValidationFileResult()
                            {
                                FilePath = file.FilePath,
                                FileName = System.IO.Path.GetFileName(file.FilePath),
                                InSolutionsDb = false
                            });
                        }
                    }

                    // Only the first valid group starts selected, and within it only files in the
                    // solutions database whose type matches _select are ticked.
                    if (fileResults.Count > 0)
                    {
                        var fileResult = fileResults[0];
                        fileResult.IsSelected = true;
                        foreach (var file_result in fileResult.Files)
                        {
                            // The bit test against VMAX1_2 decides whether _select names a legacy
                            // type, which picks the ttp/btp rule over the dcf rule.
                            if ((_select & VMAXFileTypes.VMAX1_2) != 0)
                            {
                                file_result.IsSelected = (file_result.InSolutionsDb && (_select == VMAXFileTypes.ttp && file_result.FileType == VMAXFileTypes.ttp || _select == VMAXFileTypes.btp && file_result.FileType == VMAXFileTypes.btp));
                            }
                            else
                            {
                                file_result.IsSelected = (file_result.InSolutionsDb && (file_result.FileType == VMAXFileTypes.dcf));
                            }
                        }
                    }
                    if (invalidFiles.Files.Count > 0)
                    {
                        fileResults.Add(invalidFiles);
                    }
                }
            }
        }
        /// <summary>
        /// Re-applies the selection rule for the current mode without changing _select.
        /// </summary>
        private void RadioButton_Selected(object sender, RoutedEventArgs e)
        {
            if (AppRunner.Settings.IsLegacy)
            {
                UpdateSelected();
            }
            else
            {
                UpdateSelectedVMAX3();
            }
        }

        /// <summary>
        /// In legacy mode this sets the wanted type to ttp before recomputing; otherwise the type
        /// choice is ignored and the dcf rule applies.
        /// </summary>
        private void RadioButton_TypeOneSelected(object sender, RoutedEventArgs e)
        {
            if (AppRunner.Settings.IsLegacy)
            {
                _select = VMAXFileTypes.ttp;
                UpdateSelected();
            }
            else
            {
                UpdateSelectedVMAX3();
            }
        }

        /// <summary>
        /// Works like the handler above, but sets the type to btp.
        /// </summary>
        private void RadioButton_TypeTwoSelected(object sender, RoutedEventArgs e)
        {
            if (AppRunner.Settings.IsLegacy)
            {
                _select = VMAXFileTypes.btp;
                UpdateSelected();
            }
            else
            {
                UpdateSelectedVMAX3();
            }
        }

        /// <summary>
        /// Files in a selected group are ticked only if they are in the solutions database and
        /// typed dcf. Every file in an unselected group is cleared, so only selected groups can
        /// keep ticks.
        /// </summary>
        private void UpdateSelectedVMAX3()
        {
            if (DataContext != null)
            {
                var viewModel = (VMAXFileValidationViewModel)DataContext;
                if (viewModel.FileResults != null)
                {
                    foreach (var fileResult in viewModel.FileResults)
                    {
                        if (fileResult.IsSelected)
                        {
                            foreach (var file_result in fileResult.Files)
                            {
                                file_result.IsSelected = (file_result.InSolutionsDb && (file_result.FileType == VMAXFileTypes.dcf));
                            }
                        }
                        else
                        {
                            foreach (var file_result in fileResult.Files)
                            {
                                file_result.IsSelected = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Legacy counterpart of UpdateSelectedVMAX3. With _select at btp, a file in the database
        /// typed ttp becomes unticked, while a btp file in the same selected group becomes ticked;
        /// files in unselected groups are all cleared.
        /// </summary>
        private void UpdateSelected()
        {
            if (DataContext != null)
            {
                var viewModel = (VMAXFileValidationViewModel)DataContext;
                if (viewModel.FileResults != null)
                {
                    foreach (var fileResult in viewModel.FileResults)
                    {
                        if (fileResult.IsSelected)
                        {
                            foreach (var file_result in fileResult.Files)
                            {
                                file_result.IsSelected = (file_result.InSolutionsDb && (_select == VMAXFileTypes.ttp && file_result.FileType == VMAXFileTypes.ttp || _select == VMAXFileTypes.btp && file_result.FileType == VMAXFileTypes.btp));
                            }
                        }
                        else
                        {
                            foreach (var file_result in fileResult.Files)
                            {
                                file_result.IsSelected = false;
                            }
                        }
                    }
                }
            }
        }

    }
}
