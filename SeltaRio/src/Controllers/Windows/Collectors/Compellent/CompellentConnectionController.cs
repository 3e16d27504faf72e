/*
 * Builds the connection step for CompellentController's flow on a _ClusterSelectionControl panel
 * and binds it to the CompellentConnectionService view model. It then fills the first paragraph
 * with hyperlink text and lets the service set duration options on that same model.
 */
using System.Windows.Controls;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Services.Windows.Collectors.Compellent;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Compellent
{
    public class CompellentConnectionController : CustomLinkedListController
    {
        #region Service
        private readonly CompellentConnectionService _service;

        #endregion

        #region Constructor

        public CompellentConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            _service = new CompellentConnectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();

            // The cast needs DataContext to be assigned first and GetViewModel to return a
            // ClusterSelectionViewModel; any other type throws InvalidCastException here.
            ClusterSelectionViewModel model = (ClusterSelectionViewModel)_panel.DataContext;
            TextBlock textBlock = (TextBlock)_panel.FindName("txbParagraphOne");
            _panel.AddHyperlinkText(ref textBlock, model.ParagraphOne);

            // This runs last, after the view is bound, and works on the same model instance the
            // panel displays.
            _service.SetDurationOptions(model);
        }

        #endregion
    }
}
