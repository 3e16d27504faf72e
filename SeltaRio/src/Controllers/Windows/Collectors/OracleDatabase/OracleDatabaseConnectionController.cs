/*
 * Connection step for Oracle collection. It checks both dependencies for null, creates a
 * connection service with the state manager, and binds the service's view model to an
 * _OracleFileSelection panel. Two text blocks found by name get hyperlink text from the view
 * model.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.OracleDatabase;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;
using System.Windows.Controls;
using SeltaRio.Controllers;
using SeltaRio.Utility;
using GartaTro.Collector.Common.Trace;
using SeltaRio.Models.ViewModels.Collectors.Workloads.Oracle;

namespace SeltaRio.Controllers.Windows.Collectors.OracleDatabase
{
    public class OracleDatabaseConnectionController : CustomLinkedListController
    {
        private readonly OracleDatabaseConnectionService _service;
        public OracleDatabaseConnectionController(IStateManager stateManager, ITrace tracer) : base(new _OracleFileSelection())
        {
            // Both arguments are checked before the service is built, so a null stops construction
            // before any panel binding.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            _service = new OracleDatabaseConnectionService(this, stateManager);

            OracleFolderSelectionViewModel viewModel = _service.GetViewModel();
            _panel.DataContext = viewModel;
            // The element is found by its name string and cast, which throws InvalidCastException
            // if the element with that name is not a TextBlock.
            TextBlock paragraph = (TextBlock)_panel.FindName("txbParagraphtwo");
            // ref refers to the local variable, so if AddHyperlinkText reassigns it, only this
            // local changes.
            _panel.AddHyperlinkText(ref paragraph, viewModel.ParagraphTwoText);

            TextBlock description = (TextBlock)_panel.FindName("txbConfirmOptionDescription");
            // The second hyperlink uses the description of the view model's ConfirmProceedOption.
            _panel.AddHyperlinkText(ref description, viewModel.ConfirmProceedOption.OptionDescription);
        }
    }
}
