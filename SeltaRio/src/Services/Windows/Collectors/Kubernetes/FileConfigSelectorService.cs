/*
 * Runs the kubeconfig file selection screen, where the user picks up to ten files, reviews them in
 * a list and then validates them. Each chosen file is read into memory as a KubernetesConfigInfo
 * with its own remove command. Start sends every file's content to the collector session inside a
 * progress modal. On success the connection adaptor, the collection type and the clusters that
 * have users go into the state manager. Files that come back with warnings are listed in a dialog,
 * and the user can either skip them and advance or stay and remove them. GetViewModel must run
 * first because every command and the duration toggles read the cached _viewModel.
 */
using SeltaRio.Controllers.Modals.Kubenetes;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Models.ViewModels.Modals.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Handler;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.Exceptions;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using SeltaRio.Utility.Helper;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    public class FileConfigSelectorService : IService<FileConfigSelectorViewModel>
    {
        private FileConfigSelectorController _controller;
        private IStateManager _stateManager;
        private FileConfigSelectorViewModel _viewModel;
        /// <summary>
        /// One progress modal controller is created in the constructor and reused for every
        /// validation run.
        /// </summary>
        private readonly ProgressModalController _progressModalController;


        public FileConfigSelectorService(FileConfigSelectorController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
            _progressModalController = new ProgressModalController();
        }

        public FileConfigSelectorViewModel GetViewModel()
        {
            // Returns the cached instance so repeated calls share one file collection and one set
            // of commands.
            if (_viewModel != null) { return _viewModel; }
            FileConfigSelectorViewModel viewModel = new FileConfigSelectorViewModel();
            viewModel.Title = "KubeConfig File Upload";
            viewModel.Description = "Up to <Bold>10</Bold> Kubeconfig files uploads are supported, but it is recommended to scan\u00a0a maximum of <Bold>10</Bold> clusters at a time.";

            viewModel.Back = new ButtonObject(cmd =>
            {
                _controller.GoBack();
            });

            viewModel.Back.Text = "Back";

            viewModel.ConfigInfoCollection = new ObservableCollection<KubernetesConfigInfo>();
            viewModel.DurationLabel = "Duration";
            viewModel.NameTitleLabel = "File Name";
            viewModel.PathTitleLabel = "Path";
            viewModel.ActionTitleLabel = "Action";

            // The command lambdas read _viewModel rather than the local, so they only work once
            // the assignment further down has run.
            viewModel.Start = new ButtonObject(cmd =>
            {
                ValidateFiles(_viewModel);
            },
                canExec => _viewModel.ConfigInfoCollection.Count > 0 && _viewModel.HasError.Value == false);

            viewModel.Start.Text = "Start";


            // 1440 minutes is 24 hours. The same instance is placed in the options list and in
            // SelectedDuration, so the selection points at a list item.
            ComboBoxItemObject<TimeSpan> defaultDuration = new ComboBoxItemObject<TimeSpan>("24 hours", TimeSpan.FromMinutes(1440));

            viewModel.DurationOptions = new ObservableCollection<ComboBoxItemObject<TimeSpan>>
            {
                new ComboBoxItemObject<TimeSpan>("10 minutes", TimeSpan.FromMinutes(10)),
                new ComboBoxItemObject<TimeSpan>("1 hour", TimeSpan.FromMinutes(60)),
                defaultDuration
            };

            viewModel.SelectedDuration = new NotifyObject<ComboBoxItemObject<TimeSpan>> { Value = defaultDuration };

            viewModel.Browse = new ButtonObject(cmd =>
            {
                SelectFile(_viewModel);
            },
            canExec => _viewModel.ConfigInfoCollection.Count < 10);
            viewModel.Browse.Text = "Browse for KubeConfig File";

            _viewModel = viewModel;
            // Duration controls start hidden, and ShowDurationUi and HideDurationUi only flip this
            // flag.
            HideDurationUi();
            return viewModel;
        }

        public void HideDurationUi()
        {
            _viewModel.HideDurationUi.Value = true;
        }

        public void ShowDurationUi()
        {
            _viewModel.HideDurationUi.Value = false;
        }

        private void SelectFile(FileConfigSelectorViewModel viewModel)
        {
            // The dialog returns a sequence, so FirstOrDefault gives null when nothing was chosen,
            // and the method then returns with no change.
            var _filepath = UtilityHelper.OpenFileDialog(false, null, "*").FirstOrDefault();
            if (_filepath == null)
            {
                return;
            }
            try
            {
                FileInfo fileInfo = new FileInfo(_filepath);
                // A duplicate needs both the file name and the directory to match with ordinal,
                // case-sensitive Equals, so "dev.yaml" and "Dev.yaml" in one folder count as two
                // files.
                var existingRecord = viewModel.ConfigInfoCollection.FirstOrDefault(f => f.FileName.Equals(fileInfo.Name) && f.Path.Equals(fileInfo.DirectoryName));
                if (existingRecord != null)
                {
                    string title = "Duplicate Path";
                    string description = $"The following file KubeConfig1, with path {fileInfo.FullName} already exists. Please choose a unique path.";
                    MessageModalHandler.ShowError(new ErrorDisplaySettings(title, description));
                    return;
                }

                // The content is read now and never re-read, so validation uses the text as it was
                // at selection time. A read failure lands in the catch below.
                var configEntry = new KubernetesConfigInfo
                {
                    FileName = fileInfo.Name,
                    Path = fileInfo.DirectoryName,
                    Content = File.ReadAllText(fileInfo.FullName)
                };

                // The closure captures this entry. The error flag is cleared only when no
                // remaining entry is marked invalid, so with two invalid entries, removing the
                // first keeps the error and removing the second clears it.
                Action<object> setCommand = cmd =>
                {
                    viewModel.ConfigInfoCollection.Remove(configEntry);
                    if (!viewModel.ConfigInfoCollection.Any(a => !a.IsValid.Value))
                    {
                        viewModel.HasError.Value = false;
                    }
                };
                configEntry.Remove = new RelayCommand(setCommand);

                viewModel.ConfigInfoCollection.Add(configEntry);
            }
            catch (Exception e)
            {
                string title = "Error with selected File";
                string description = "There was an error with the selected File. Invalid file path.";
                MessageModalHandler.ShowError(new ErrorDisplaySettings(title, description, e, GartaTro.Collector.Common.ModalButtonType.OK));
            }
        }

        private void ValidateFiles(FileConfigSelectorViewModel viewModel)
        {

            // The token is handed to the progress modal for cancellation and disposed in the
            // finally block.
            var tokenSource = new CancellationTokenSource();
            try
            {
                var _progress = new Progress<IProgressDetails>();
                var config = new KubernetesConfig();
                // Each Id joins directory and name, for example "C:\kube" and "dev.yaml" give
                // "C:\kube\dev.yaml". Results come back keyed by this Id and are split again with
                // GetFileName and GetDirectoryName to find the entries.
                config.ConfigFiles = viewModel.ConfigInfoCollection.Select(f => new KubernetesConfigEntry
                {
                    Id = Path.Combine(f.Path, f.FileName),
                    Content = f.Content
                }).ToList();
                KubernetesInformation information = null;
                _progressModalController.ShowProgress("Validating KubeConfig files", "Retrieving information...", tokenSource,
                async proc =>
                                 {
                                     // Forwards the collector's percentage to the modal's
                                     // reporter.
                                     _progress.ProgressChanged += (s, p) => proc.Report(p.ProgressPercentage);
                                     var adaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(config, _progress, tokenSource.Token);
                                     information = adaptor.Information.ToObject<KubernetesInformation>();
                                     // The adaptor is stored under "AssetAdaptor" for the
                                     // following steps.
                                     _stateManager.Add("AssetAdaptor", adaptor);

                                 },
                        e =>
                        {
                            // File validation exceptions carry their own Title, while any other
                            // failure is shown under "Error".
                            if (e is KubernetesFileValidationException)
                            {
                                _progressModalController.ReportError(((KubernetesFileValidationException)e).Title, e.Message, e);
                            }
                            else
                            {
                                _progressModalController.ReportError("Error", e.Message, e);
                            }
                        },
                        () =>
                        {
                            // This completion callback runs after a successful connection and uses
                            // the information set by the action.
                            string node = "config";
                            _stateManager.Add("CollectionType", node);
                            // Resources whose Clusters is null or empty drop out, because a null
                            // count compared with 0 is false. Only clusters with at least one user
                            // are kept.
                            var validClusters = information.Resources.Where(r => r.Value.Clusters?.Count > 0 && r.Value.Clusters.Any(c => c.ClusterUsers != null && c.ClusterUsers.Count > 0))
                                                .SelectMany(r => r.Value.Clusters).ToList();
                            _stateManager.Add("ValidClusters", validClusters);
                        });

                // This code reads information after ShowProgress returns, so it relies on the
                // action having finished by then. If validation failed, information is null and
                // the screen stays as it is.
                if (information == null)
                {
                    return;
                }
                try
                {
                    // Any resource with at least one warning counts as an invalid file, and its
                    // warnings are joined with commas as the status.
                    var invalidFiles = information.Resources.Where(r => r.Value.Warnings.Count > 0).Select(r => new InvalidKubeFiles
                    {
                        FileName = Path.GetFileName(r.Key),
                        Status = string.Join(",", r.Value.Warnings.ToArray()),
                        Path = Path.GetDirectoryName(r.Key)
                    }).ToList();

                    if (invalidFiles.Count > 0)
                    {
                        // Only the skip button sets this flag, so closing the dialog any other way
                        // leaves it false.
                        var doContinue = false;
                        var vm = new KubernetesInvalidConfigFilesViewModel
                        {
                            InvalidFiles = invalidFiles,
                            SkipInvalidFiles = new ButtonObject(x =>  doContinue = true)
                        };

                        // Skip is hidden when every resource is invalid, because nothing would
                        // remain. For example, 3 of 3 invalid hides it and 1 of 3 shows it.
                        vm.SkipInvalidFiles.Visibility.Value = (information.Resources.Count > 0 && invalidFiles.Count == information.Resources.Count) ? Visibility.Hidden : Visibility.Visible;
                        
                    // doContinue is read right after this call, so the user's choice must be made
                    // by the time it returns.
                    new KubernetesInvalidConfigFilesController(vm).ShowDialogModal();
                        if(doContinue == false)
                        {
                            // Marking the error disables Start until the invalid entries are
                            // removed.
                            viewModel.HasError.Value = true;
                            viewModel.ErrorMessage.Value = "Please delete the invalid KubeConfig files to proceed.";
                            invalidFiles.ForEach(f =>
                            {
                                // Entries are matched on the same path combination used for the
                                // Id.
                                var fileConfig = viewModel.ConfigInfoCollection.FirstOrDefault(w => Path.Combine(w.Path, w.FileName) == Path.Combine(f.Path, f.FileName));
                                if (fileConfig != null)
                                {
                                    fileConfig.IsValid.Value = false;
                                }
                            });
                            return;
                        }
                    }
                }
                catch (Exception)
                { }

            }
            finally
            {
                tokenSource.Dispose();
            }
            // Reached when no file was invalid or the user chose to skip. An exception while
            // listing invalid files is ignored by the empty catch, so the screen also advances in
            // that case. The early returns skip this call.
            _controller.GoNext();
        }
    }


/// <summary>
/// One row of the invalid files dialog: file name, directory and comma-joined warnings.
/// </summary>
public class InvalidKubeFiles
{
    public string FileName { get; set; }
    public string Path { get; set; }
    public string Status { get; set; }
}
}
