/*
 * Adds panel and service fields to the step chain, and implements activation by showing or
 * collapsing the step's panel. The plain variant runs OnLoad once per activation cycle and records
 * a telemetry stage. The performance variant only records telemetry and toggles visibility.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Services.Modals.Base;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controllers.Base
{
    /// <summary>
    /// Non UI controller implementing a linked list where the current controller knows the previous and 
    /// The next controller owns layout and logic for the Frame and Panel
    /// Requires use of WizardPanelControl
    /// </summary>
    public abstract class LinkedListBaseController<TPanel, TService> : LinkedListBaseController
        where TPanel : WizardPanelControl, new()
    {
        protected TPanel _panel;
        protected TService _service;

        public LinkedListBaseController(TPanel panel)
        {
            _panel = panel;
        }
        public virtual TPanel Panel { get { return _panel; } }

        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            // SetStepInactive clears _loaded, so OnLoad runs again each time the step is
            // re-entered.
            if (!_loaded)
            {
                OnLoad();
            }
            if (!ignoreTelemetry)
            {
                // The stage name is the type name with every "Controller" removed, so a type named
                // SummaryController gives Summary.
                AppRunner.Telemetry.EnterContextStage(this.GetType().Name.Replace("Controller", ""));
            }
            // OnActive runs before the panel becomes visible.
            OnActive();
            _panel.Visibility = Visibility.Visible;
        }

        public override void SetStepInactive()
        {
            _loaded = false;
            _panel.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Non UI controller implementing a linked list where the current controller knows the previous and 
    /// The next controller owns layout and logic for the Frame and Panel
    /// Requires use of WizardPanelControl
    /// </summary>
    public abstract class LinkedListBasePerformanceController<TPanel, TService> : LinkedListBasePerformanceController
        where TPanel : WizardPanelControl, new()
        where TService : BaseModalService
    {
        protected TPanel _panel;
        protected TService _service;

        public LinkedListBasePerformanceController(TPanel panel)
        {
            _panel = panel;
        }
        public virtual TPanel Panel { get { return _panel; } }

        // do not need loaded
        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            // Unlike the plain variant, this ignores ignoreTelemetry and always records the stage.
            AppRunner.Telemetry.EnterContextStage(this.GetType().Name.Replace("Controller", ""));
            _panel.Visibility = Visibility.Visible;
        }

        // do not need loaded
        public override void SetStepInactive()
        {
            _panel.Visibility = Visibility.Collapsed;
        }
    }
}
