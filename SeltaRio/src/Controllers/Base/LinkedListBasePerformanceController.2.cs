/*
 * Generic progress step that holds a panel and a BaseModalService-derived service. Unlike the
 * plain generic chain step, its SetStepActive ignores ignoreTelemetry and never calls OnLoad or
 * OnActive: it records a telemetry stage and shows the panel, and SetStepInactive only hides it.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls.Base;
using SeltaRio.Services.Modals.Base;
using System.Windows;

namespace SeltaRio.Controllers.Base
{
    public abstract class LinkedListBasePerformanceController<TPanel, TService> : LinkedListBasePerformanceController
        where TPanel : WizardPanelControl, new()
        where TService : BaseModalService
    {
        protected TPanel _panel;
        protected TService _service;

        public LinkedListBasePerformanceController(TPanel panel)
        {
            this._panel = panel;
        }

        public virtual TPanel Panel { get { return this._panel; } }

        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            AppRunner.Telemetry.EnterContextStage(GetType().Name.Replace("Controller", ""));
            _panel.Visibility = Visibility.Visible;
        }

        public override void SetStepInactive()
        {
            _panel.Visibility = Visibility.Hidden;
        }
    }
}
