/*
 * Runs the Nutanix connection step. It validates its dependencies, creates a
 * NutanixConnectionService bound to this controller and shared state, binds the service's view
 * model to the cluster selection control and loads the duration options into it. Before each
 * activation, the version from the previous step is applied to the view model, so the panel
 * reflects that choice.
 */
using System.Windows;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors.Nutanix;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using Newtonsoft.Json;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.Nutanix
{
    public class NutanixConnectionController : CustomLinkedListController
    {
        private readonly NutanixConnectionService _service;

        public NutanixConnectionController(IStateManager stateManager, ITrace tracer, ISslVerificationService sslVerificationService) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));

            _service = new NutanixConnectionService(this, stateManager, sslVerificationService, tracer);
            _panel.DataContext = _service.GetViewModel();

            // The cast relies on GetViewModel returning a ClusterSelectionViewModel, because
            // SetDurationOptions needs that type.
            var vm = (ClusterSelectionViewModel)_panel.DataContext;

            _service.SetDurationOptions(vm);
        }

        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            // The version is applied before the base activation so that the step appears with
            // version-specific content.
            _service.ApplyVersionToViewModel();
            base.SetStepActive(ignoreTelemetry);
        }
    }
}
