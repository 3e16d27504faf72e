/*
 * The newer success step: the closing page built from the flow's SuccessOptions (header, paragraph,
 * its own action button, warnings) and the Excel file the flow stored in state, with Run another
 * collection and Quit. Common/New/SuccessController (used by the file-system scan and VMAX flows)
 * uses it, and it fills SuccessViewModel.
 */
using System.Diagnostics;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Options;
using SeltaRio.Models.ViewModels.Collectors.New;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Collectors.Shared.New
{
    public class SuccessService : IService<SuccessViewModel>
    {
        private readonly IStateManager _stateManager;
        private readonly SuccessOptions _options;

        public SuccessService(IStateManager stateManager, SuccessOptions options)
        {
            _stateManager = stateManager;
            _options = options ?? new SuccessOptions();
        }

        public SuccessViewModel GetViewModel()
        {
            var excelKey = SuccessKeyHelper.GetKeyString(SuccessKey.ExcelPath);
            var warnings = _options.WarningOptions;
            var viewModel = new SuccessViewModel
            {
                HeaderText = _options.Header,
                ParagraphOneText = _options.ParagraphOne,
                ExcelText = _options.ExcelText,
                ExcelPath = _stateManager.Contains<string>(excelKey) ? _stateManager.Get<string>(excelKey) : null,
                CustomActionButton = _options.ActionButton,
                QuitButton = new ButtonObject(x => AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED, null)) { Text = "Quit" },
                RunAnotherCollectionButton = new ButtonObject(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true)) { Text = "Run Another Collection" },
                WarningViewModel = new WarningsViewModel
                {
                    IsVisible = warnings != null && warnings.WarningCount > 0,
                    WarningCountDisplay = warnings == null ? null : $"Please note we detected {warnings.WarningCount} collection warnings.",
                    FilePathRaw = warnings?.WarningsFilePath,
                    FilePathDisplay = warnings == null ? null : $"Your warning file is located - {warnings.WarningsFilePath}",
                    OpenWarnings = new ButtonObject(x => Process.Start(new ProcessStartInfo(warnings.WarningsFilePath) { UseShellExecute = true })) { Text = "Open warnings" }
                }
            };
            return viewModel;
        }
    }
}
