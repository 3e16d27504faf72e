/*
 * Drives the Oracle AWR folder-selection step: the user picks a folder, supported report files
 * under it are counted by extension, and Next is enabled only once the counts and an attestation
 * checkbox are satisfied. GetViewModel wires the browse, cancel and next commands to the private
 * helpers, which all work on the same view model instance. The browse command calls
 * FolderSelectionProcess, which stores the chosen directory and per-extension counts. The next
 * command calls ConnectToTarget, which copies the directory into the shared OracleConfig, opens
 * the asset connection behind a progress modal, and records the adaptor and collection type in the
 * state manager.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.OracleDatabase;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Collectors.Workloads.Oracle;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.Oracle.Config;
using GartaTro.Collector.Common.Helper;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ViewModel = SeltaRio.Models.ViewModels.Collectors.Workloads.Oracle.OracleFolderSelectionViewModel;
using IAssetTypeProvider = GartaTro.Collector.Next.Interfaces.IAssetTypeProvider;
using IAssetAdaptor = GartaTro.Collector.Next.Interfaces.IAssetAdaptor;
using ConfirmProceedModelExtensionModel = SeltaRio.Models.ViewModels.Collectors.ConfirmProceedModelExtensionModel;

namespace SeltaRio.Services.Windows.Collectors.OracleDatabase
{
    [Dependency(typeof(IOracleDatabaseConnectionService))]
    public sealed class OracleDatabaseConnectionService : ServiceBase<OracleDatabaseConnectionController, ViewModel>
    {
        #region Fields

        private readonly OracleDatabaseConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// One config instance is kept for the service's lifetime; each Next press overwrites only
        /// its Directory, so other settings persist between attempts.
        /// </summary>
        private OracleConfig _options;

        /// <summary>
        /// Supported extensions to look for on the file system
        /// </summary>
        private readonly string[] _supportedExtensions;

        /// <summary>
        /// Inserted through string.Format into paragraph two and into the attestation text, so both
        /// resource strings must contain a {0} placeholder.
        /// </summary>
        private readonly string _captureAwrInstruction =
            "https://support.collector.example/articles/capture-awr-reports";

        #endregion

        #region Constructor

        public OracleDatabaseConnectionService(OracleDatabaseConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            // Must be assigned before GetViewModel runs, because the extension labels index this
            // array; the order .html, .dsk, .txt is relied on as AWR, disk and text everywhere
            // below.
            _supportedExtensions = new[] { ".html", ".dsk", ".txt" };
            _controller = controller;
            _stateManager = stateManager;
            _viewModel = GetViewModel();
            // Created after the view model, which is safe because the progress modal is used only
            // when Next is clicked.
            _progressModalController = new ProgressModalController();

            _options = new OracleConfig();
        }
        #endregion

        #region Methods

        #region Contract Implementation
        /// <summary>
        /// Builds a new view model on each call; the command lambdas close over that instance
        /// rather than _viewModel.
        /// </summary>
        public override ViewModel GetViewModel()
        {
            var viewModel = new ViewModel
            {
                ParagraphOneText = Strings.GetString(Strings.StringIndex.OracleAwrFileParagraphOne),
                ParagraphTwoText = string.Format(Strings.GetString(Strings.StringIndex.OracleAwrFileParagraphTwo), _captureAwrInstruction),
                ParagraphThreeText = Strings.GetString(Strings.StringIndex.OracleAwrFileParagraphThree),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                NoAwrFileWarning = Strings.GetString(Strings.StringIndex.OracleAwrFileSelectionAwrFileWarning250),
                NoDiskFileWarning = Strings.GetString(Strings.StringIndex.OracleAwrFileSelectionDiskFileWarning),
                AwrExtensionLabel = $"AWR (*{_supportedExtensions[0]})",
                DiskExtensionLabel = $"{Strings.GetString(Strings.StringIndex.CapacityText)} (*{_supportedExtensions[1]})",
                CapacityExtensionLabel = $"{Strings.GetString(Strings.StringIndex.StorageText)} (*{_supportedExtensions[2]})",
                OptionalCapacityFileMessage = Strings.GetString(Strings.StringIndex.OracleAwrFileSelectionParagraphOptionalCapacity),
                ConfirmProceedOption = new ConfirmProceedModelExtensionModel
                {
                    OptionChecked = new NotifyObject<bool>
                    {
                        Value = false
                    },
                    OptionDescription = string.Format(Strings.GetString(Strings.StringIndex.OracleAwrFileSelectionConfirmationParagraphAwrAttestation), _captureAwrInstruction),
                },
                // For Folder
                BrowseForFileButtonText = Strings.GetString(Strings.StringIndex.BrowseForFolder),
                SelectedDirectory = new NotifyObject<string>
                {
                    Value = null
                },
                AwrFileCount = new NotifyObject<int> { Value = 0 },
                DiskFileCount = new NotifyObject<int> { Value = 0 },
                TextFileCount = new NotifyObject<int> { Value = 0 }
            };

            // Validates that the folder holds at least one AWR file and one disk file and that the confirmation is checked
            bool Validate(object x) => IsValidFileCount(viewModel) && viewModel.ConfirmProceedOption.OptionChecked.Value;

            // Browsing can be repeated; each successful pick replaces the directory and all three
            // counts.
            Action<object> browseForFolderAction = _ => FolderSelectionProcess(viewModel);
            viewModel.BrowseForFileButtonAction = new RelayCommand(browseForFolderAction);
            viewModel.CancelButtonAction = new RelayCommand(_ => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); });
            // Validate acts as the CanExecute predicate, so the button re-checks counts and the
            // checkbox rather than ConnectToTarget doing so.
            viewModel.NextButtonAction = new RelayCommand(Validate, _ =>
            {
                ConnectToTarget(viewModel);
            });

            return viewModel;
        }

        #endregion

        #region File Management
        /// <summary>
        /// The text-file count is not checked, so those files are optional; for example AWR 3, disk
        /// 1, text 0 passes, while AWR 3, disk 0 fails.
        /// </summary>
        private bool IsValidFileCount(ViewModel viewModel)
        {
            return viewModel.AwrFileCount.Value > 0 &&
                   viewModel.DiskFileCount.Value > 0;
        }
        private void FolderSelectionProcess(ViewModel viewModel)
        {
            // If the dialog is cancelled and returns no usable path, Directory.Exists is false and
            // the previous selection and counts are left untouched.
            var path = UtilityHelper.OpenFolderDialog("");
            if (Directory.Exists(path))
            {
                // Searches every subdirectory and keeps only files whose extension matches one of
                // the supported ones case-insensitively, so "report.HTML" is counted but
                // "report.htm" is not.
                var filesInFolder = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories)
                                             .Where(file => _supportedExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                                             .ToList();

                viewModel.SelectedDirectory.Value = path;
                viewModel.AwrFileCount.Value = GetFileCountByType(filesInFolder, _supportedExtensions[0]);
                viewModel.DiskFileCount.Value = GetFileCountByType(filesInFolder, _supportedExtensions[1]);
                viewModel.TextFileCount.Value = GetFileCountByType(filesInFolder, _supportedExtensions[2]);
            }
        }
        private int GetFileCountByType(List<string> files, string type)
        {
            // An empty list short-circuits to zero, so a folder with no matching files resets
            // every count to 0.
            if (files.Count <= 0)
                return 0;

            // Gets how many files with the passed in extension exist in the folder
            return files
                .Count(f => f.EndsWith(type, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        private void ConnectToTarget(ViewModel viewModel)
        {
            var adaptorConfig = GetCollectorConfig(viewModel);

            var progress = new Progress<double>();
            var cancelTokenSource = new CancellationTokenSource();

            // The first delegate performs the work, the named exception delegate reports failures,
            // and the last delegate moves the wizard on.
            _progressModalController.ShowProgress("Oracle AWR File", cancelTokenSource, async (proc) =>
                {
                    // Bridges the session's progress reports into the modal's reporter so its bar
                    // tracks the connection.
                    progress.ProgressChanged += (s, e) => { proc.Report(e); };

                    // The config is serialized to a JObject and passed with the Oracle type name;
                    // the same token source is given to the modal so cancelling there can stop
                    // this call.
                    var result = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.Oracle.ToString(), JObject.FromObject(adaptorConfig), progress, cancelTokenSource.Token);
                    // State is written inside the work delegate, before the wizard advances, so
                    // later steps can read the adaptor under the "AssetAdaptor" key.
                    _stateManager.Add("AssetAdaptor", result);
                    // Recorded as "files", the lower-cased Files member, because this collector
                    // reads report files rather than a live target.
                    _stateManager.Add(nameof(CollectionType), CollectionType.Files.ToString().ToLower());
                }, exception: (e) =>
                {
                    // Shows the exception message in the modal; the wizard stays on this step.
                    _progressModalController.ReportError("Error", e.Message, e);
                }, () =>
                {
                    _controller.GoNext();
                }
            );
        }
        private OracleConfig GetCollectorConfig(ViewModel viewModel)
        {
            // Copies the chosen folder into the shared config and returns that same instance, not
            // a copy.
            _options.Directory = viewModel.SelectedDirectory.Value;
            return _options;
        }
        #endregion
    }
}
