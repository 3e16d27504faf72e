/*
 * Runs the config file selection step of KubernetesController's flow. The constructor binds a
 * FileConfigSelectorView to the FileConfigSelectorService view model and writes the model's
 * description into the view with SemiBold emphasis. Each activation hides the duration UI before
 * the base activation runs.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using SeltaRio.Utility;
using System.Windows;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    public class FileConfigSelectorController : LinkedListBaseController<FileConfigSelectorView, FileConfigSelectorService>
    {
        private IStateManager _stateManager;

        public FileConfigSelectorController(IStateManager stateManager) : base(new FileConfigSelectorView())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            _stateManager = stateManager;
            _service = new FileConfigSelectorService(this, stateManager);

            var model = _service.GetViewModel();
            _panel.DataContext = model;

            _panel.Description.AddTextWithBold(model.Description, FontWeights.SemiBold);
        }

        protected override void OnActive()
        {
            // The duration UI is hidden before base.OnActive, so the page is already adjusted when
            // the base activation proceeds.
            _service.HideDurationUi();
            base.OnActive();
        }
    }
}
