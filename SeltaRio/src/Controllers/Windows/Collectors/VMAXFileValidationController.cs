/*
 * Builds the validation step that groups the telemetry files from the first selected folder by the
 * SymId each file reports. The view model is built either in the constructor or in OnLoad,
 * depending on loadNow. OnActive builds the results only once, and only while the update toggle is
 * on and a file is selected. It adds one selectable entry per SymId, listing each file's name,
 * type and database membership. Files that fail validation go into a trailing group with a hidden
 * button. Afterwards it settles the default file type and selects the first SymId, telling the
 * service about both.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Helper.AssetType;
using GartaTro.AssetType.NetApp;
using System;
using System.Linq;


namespace SeltaRio.Controllers.Windows.Collectors
{
    public class VMAXFileValidationController : LinkedListBaseController<_VMAXFileValidationControl, VMAXFileValidationService>
    {
        public VMAXFileValidationController( bool loadNow) : base( new _VMAXFileValidationControl())
        {
            _service = new VMAXFileValidationService(this);
            // Both paths set _loaded once a view model is bound to the panel.
            if ( loadNow )
            {
                 _panel.DataContext = _service.GetViewModel();
                _loaded=true;

            }
           
        }
        protected override void OnLoad()
        {
            _panel.DataContext = _service.GetViewModel();
            _loaded=true;

        }

        protected override void OnActive()
        {
            VMAXFileValidationViewModel vm = (VMAXFileValidationViewModel)_panel.DataContext;
            // FileList[0] serves as the database file for every lookup below, so at least one
            // selected file is required.
            if ( vm.IsVmaxUpdateToggledOn && AppRunner.Settings.FileList.Count > 0 )
            {
                TargetManager targetManager = TargetManager.Instance;

                // Results are built only once; later activations keep the existing groups and
                // selections.
                if (vm.FileResults.Count == 0 )
                {
                    string fileName = AppRunner.Settings.FileList[0].FilePath;
                    targetManager.IsSymapiDbSupported(fileName);

                    var results = vm.FileResults;
                    VMAXFileValidationResultViewModel invalidResult = new VMAXFileValidationResultViewModel()
                    {
                        SymId = new RadioButtonObject<string>()
                        {
                            Text = "INVALID FILES",
                            Value = "INVALID FILES",
                            Group = "symId"
                        },

                        Files = new System.Collections.Generic.List<VMAXFileValidationFileResult>()
                    };
                    // The invalid-files group gets no visible radio button and only lists its
                    // files.
                    invalidResult.SymId.IsVisible.Value = false;
                    foreach (Models.ViewModels.Collectors.Files file in AppRunner.Settings.FolderList[0].FilesInFolderDirectory)
                    {
                        string symId = "";
                        // A valid file yields its SymId through the out parameter. A file that
                        // fails validation falls to the invalid group instead.
                        if (targetManager.IsVmaxTelemetryFileValid(file.FilePath, out symId) )
                        {
                            // The first file reporting a SymId creates that SymId's entry, and
                            // later files join it. For example, if files a and b report S1 and
                            // file c reports S2, the results are S1 with two files and S2 with
                            // one.
                            var res = results.Where(w => w.SymId.Value == symId ).FirstOrDefault();
                            bool newSym = false;
                            if (res == null)
                            {
                                res = new VMAXFileValidationResultViewModel();
                                res.SymId = new RadioButtonObject<string>(x =>
                                {
                                    _service.SymIdSelected();
                                })
                                {
                                    Text = symId,
                                    Value = symId,
                                    Group = "symId"
                                };

                                newSym = true;
                                res.Files = new System.Collections.Generic.List<VMAXFileValidationFileResult>();
                            }

                            var fileResult = new VMAXFileValidationFileResult();
                            fileResult.FilePath = file.FilePath;
                            fileResult.FileName = System.IO.Path.GetFileName(file.FilePath);
                            // Database membership is checked per file, matching its SymId against
                            // the file from FileList[0].
                            fileResult.InSolutionsDb = targetManager.IsSymIdInDb(symId, fileName);
                            // The file type comes from the extension. Legacy mode recognises .ttp
                            // and .btp, with or without .gz, and non-legacy mode recognises only
                            // .dcf.gz. EndsWith is case-sensitive here, and any other name keeps
                            // the default FileType.
                            if (AppRunner.Settings.IsLegacy)
                            {
                                if (fileResult.FileName.EndsWith(".ttp") || fileResult.FileName.EndsWith(".ttp.gz"))
                                {
                                    fileResult.FileType = VMAXFileTypes.ttp;
                                }
                                else if (fileResult.FileName.EndsWith(".btp") || fileResult.FileName.EndsWith(".btp.gz"))
                                {
                                    fileResult.FileType = VMAXFileTypes.btp;
                                }
                            }
                            else
                            {
                                if (fileResult.FileName.EndsWith(".dcf.gz"))
                                {
                                    fileResult.FileType = VMAXFileTypes.dcf;
                                }
                            }


                            res.Files.Add(fileResult);

                            // A new entry is added after its first file is attached, so the lookup
                            // for the next file finds it.
                            if (newSym)
                            {
                                results.Add(res);
                            }
                        }
                        else
                        {
                            invalidResult.Files.Add(new VMAXFileValidationFileResult()
                            {
                                FilePath = file.FilePath,
                                FileName = System.IO.Path.GetFileName(file.FilePath),
                                InSolutionsDb = false
                            });
                        }
                    }

                    // Non-legacy runs keep None as the file type passed to the service.
                    VMAXFileTypes fileType = VMAXFileTypes.None;
                    if ( results.Count > 0 )
                    {
                        if (AppRunner.Settings.IsLegacy)
                        {
                            // Legacy mode defaults to btp. If there are no btp files it switches
                            // to ttp and disables option two, and if there are no ttp files it
                            // disables option one. For example, with only .ttp files the result is
                            // ttp selected and option two disabled.
                            fileType = VMAXFileTypes.btp;
                            vm.FileTypeTwo.IsSelected.Value = true;
                            if (results.SelectMany(s => s.Files).Where(w => w.FileType == VMAXFileTypes.btp).ToList().Count == 0)
                            {
                                fileType = VMAXFileTypes.ttp;
                                vm.FileTypeOne.IsSelected.Value = true;
                                vm.FileTypeTwo.IsDisabled.Value = true;
                            }

                            if (results.SelectMany(s => s.Files).Where(w => w.FileType == VMAXFileTypes.ttp).ToList().Count == 0)
                            {
                                vm.FileTypeOne.IsDisabled.Value = true;
                            }
                        }

                        // The service receives the file type before the SymId selection below.
                        _service.FileTypeSelected(fileType);

                        // The first SymId found, in folder order, becomes the selection.
                        results[0].SymId.IsSelected.Value = true;
                        _service.SymIdSelected();
                    }

                    // The invalid group is appended last, after the selection, so results[0] above
                    // is always a real SymId.
                    if (invalidResult.Files.Count > 0)
                    {
                        results.Add(invalidResult);
                    }
                }
            }
        }
    }
}
