/*
 * Lets the user pick a folder of database report files and counts the .html, .dsk and .txt files
 * found under it, including subfolders. Next is enabled only when at least one .html and one .dsk
 * file were found and the licence box is ticked. Pressing Next writes the folder into a reused
 * config object and serializes it to JSON. It then passes that JSON to the collector session under
 * the collection type's name, inside a progress modal. The returned adaptor and a file-based
 * collection type go into shared state before the wizard advances.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.OracleDatabase;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Collectors.Workloads.Oracle;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Oracle.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SeltaRio.Utility.Helper;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.OracleDatabase
{
    /// <summary>
    /// Service for spinning up the Oracle collector.
    /// </summary>
    public sealed class OracleDatabaseConnectionService : ServiceBase<OracleDatabaseConnectionController, OracleFolderSelectionViewModel>
    {
        /// <summary>
        /// The three extensions include the dot, because Path.GetExtension returns it with the dot.
        /// </summary>
        private const string AwrSupportedExtension = ".html";
        private const string DiskSupportedExtension = ".dsk";
        private const string CapacitySupportedExtension = ".txt";

        // ---- Dependencies ----
        private readonly OracleDatabaseConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// A single config instance is kept for the service's lifetime; GetCollectorConfig
        /// overwrites only its Directory.
        /// </summary>
        private OracleConfig _options;
        private readonly string[] _supportedExtensions;

        /// <summary>
        /// Constructor requires:
        /// <param name="controller"></param>
        /// <param name="stateManager"></param>
        /// </summary>
        public OracleDatabaseConnectionService(OracleDatabaseConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            
            // Set before any command can run, because FolderSelectionProcess filters files by this
            // array.
            _supportedExtensions = [AwrSupportedExtension, DiskSupportedExtension, CapacitySupportedExtension];

            _controller = controller;
            _stateManager = stateManager;
            // This GetViewModel has no cache: every call builds a new, independent view model with
            // its own commands, and only the instance stored here is held by the service.
            _viewModel = GetViewModel();
            
            _progressModalController = new ProgressModalController();

            _options = new OracleConfig();
        }

        /// <summary>
        /// GetViewModel overridden to set properties and action delegates.
        /// </summary>
        public override OracleFolderSelectionViewModel GetViewModel()
        {
            // The counts start at 0, the directory at null and the licence box unticked, so Next
            // stays disabled until a folder is chosen and the box is ticked.
            var viewModel = new OracleFolderSelectionViewModel
            {
                ParagraphOneText = GetString(StringIndex.OracleFolderParagraphOneText),
                ParagraphThreeText = GetString(StringIndex.OracleFolderParagraphThreeText),
                CancelButtonText = GetString(StringIndex.CancelButtonText),
                NextButtonText = GetString(StringIndex.NextButtonText),
                
                NoAwrFileWarning = GetString(StringIndex.OracleNoAwrFileWarning),
                NoDiskFileWarning = GetString (StringIndex.OracleNoDiskFileWarning),

                AwrExtensionLabel = "AWR" + $" (*{AwrSupportedExtension})",
                DiskExtensionLabel = $"{GetString(StringIndex.OracleDiskFileExtensionLabel)} (*{DiskSupportedExtension})",
                CapacityExtensionLabel = $"{GetString(StringIndex.OracleCapacityFileExtensionLabel)} (*{CapacitySupportedExtension})",
                
                OptionalCapacityFileMessage = GetString(StringIndex.OracleOptionalCapacityFileMessage),

                ConfirmProceedOption = new Models.ViewModels.Collectors.ConfirmProceedModelExtensionModel()
                {
                    OptionChecked = new NotifyObject<bool>() { Value = false },
                    OptionDescription = "By ticking this box, you confirm that you have a valid AWR license.",
                },

                BrowseForFileButtonText = GetString(StringIndex.OpenButtonText),

                SelectedDirectory = new NotifyObject<string> { Value = null },
                AwrFileCount = new NotifyObject<int> { Value = 0 },
                DiskFileCount = new NotifyObject<int> { Value = 0 },
                TextFileCount = new NotifyObject<int> { Value = 0 }
            };

            // Browse opens the folder picker and refreshes the counts on this view model.
            viewModel.BrowseForFileButtonAction = new RelayCommand(x => FolderSelectionProcess(viewModel));

            viewModel.CancelButtonAction = new RelayCommand(o =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            });

            // Both the file counts and the ticked licence box are checked on every can-run query.
            viewModel.NextButtonAction = new RelayCommand(
                x => IsValidFileCount(viewModel) && viewModel.ConfirmProceedOption.OptionChecked.Value,
                o => ConnectToTarget(viewModel)
            );
            
            return viewModel;
        }

        /// <summary>
        /// Only .html and .dsk files are required; the .txt count is not checked. Example: 3 .html
        /// and 0 .dsk files gives false.
        /// </summary>
        private bool IsValidFileCount(OracleFolderSelectionViewModel viewModel)
        {
            return (viewModel.AwrFileCount.Value > 0 && viewModel.DiskFileCount.Value > 0);
        }

        private void FolderSelectionProcess(OracleFolderSelectionViewModel viewModel)
        {
            // Directory.Exists returns false for null, empty or missing paths, so closing the
            // dialog without a choice keeps the previous folder and counts.
            var selectedFolder = UtilityHelper.OpenFolderDialog("");
            if (!Directory.Exists(selectedFolder)) return;

            // Searches every subfolder. Extensions are matched ignoring case, as in the count
            // below, so a name ending in .HTML is kept.
            var files = Directory.GetFiles(selectedFolder, "*.*", SearchOption.AllDirectories)
                .Where(file => _supportedExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                .ToList();
    
            // The four values are set one after another on the same view model, which shows the
            // folder together with its counts.
            viewModel.SelectedDirectory.Value = selectedFolder;
            viewModel.AwrFileCount.Value = GetFileCountByType(files, AwrSupportedExtension);
            viewModel.DiskFileCount.Value = GetFileCountByType(files, DiskSupportedExtension);
            viewModel.TextFileCount.Value = GetFileCountByType(files, CapacitySupportedExtension);
        }

        private int GetFileCountByType(List<string> files, string type)
        {
            // This early return only short-cuts; Count would also give 0 on an empty list.
            if (files.Count <= 0) return 0;
            // Matches the extension at the end of the path, ignoring case. Example: a list of
            // a.html, b.dsk and c.html with ".html" gives 2.
            return files.Count(f => f.EndsWith(type, StringComparison.OrdinalIgnoreCase));
        }

        private void ConnectToTarget(OracleFolderSelectionViewModel viewModel)
        {
            var adaptorConfig = GetCollectorConfig(viewModel);
            // Unlike the connection screens, progress here is a plain double, which is forwarded
            // to the modal unchanged.
            var progress = new Progress<double>();
            var cancellationTokenSource = new System.Threading.CancellationTokenSource();

            // The modal title is a fixed label rather than a host.
            _progressModalController.ShowProgress("Oracle AWR File", cancellationTokenSource,
                async (proc) =>
                {
                    progress.ProgressChanged += (s, e) => proc.Report(e);

                    // JObject.FromObject serializes the config's public properties, and the
                    // session selects the adaptor by the collection type name passed as a string.
                    var result = await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnection(CollectionType.Oracle.ToString(), 
                        Newtonsoft.Json.Linq.JObject.FromObject(adaptorConfig),
                        progress,
                       cancellationTokenSource.Token);

                    // State is written in the work delegate right after the await, so the
                    // completion callback only needs to navigate.
                    _stateManager.Add(StateKeys.AssetAdaptor, result);
                    _stateManager.Add(StateKeys.CollectionType, CollectionTypes.Files);
                },
                (exception) =>
                {
                    _progressModalController.ReportError("Error", exception.Message, exception);
                },
                () =>
                {
                    // Runs after the work delegate, once the adaptor and collection type are
                    // already in state.
                    _controller.GoNext(false);
                });
        }

        /// <summary>
        /// Prepares and returns the configuration object required to initiate a file collector using the specified view
        /// model.
        /// </summary>
        /// <remarks>The collector is configured to analyze files within the selected directory. The
        /// returned configuration reflects the user's selection and should be used to create or update the collector
        /// instance.</remarks>
        /// <param name="viewModel">The view model containing user selections and settings that determine how the collector is configured,
        /// including the directory to analyze.</param>
        /// <returns>An <see cref="OracleConfig"/> instance representing the collector's configuration based on the selections in
        /// the provided view model.</returns>
        private OracleConfig GetCollectorConfig(OracleFolderSelectionViewModel viewModel)
        {
            // Changes the shared _options and returns that same instance, so each call replaces
            // the previous directory rather than building a new config.
            _options.Directory = viewModel.SelectedDirectory.Value;
            return _options;
        }
    }
}
