/*
 * Generic chain step that owns a WizardPanelControl and shows or hides it as the chain activates
 * or deactivates the step.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Services.Modals.Base;
using System.Windows;

namespace SeltaRio.Controllers.Base
{
    public abstract class LinkedListBaseController<TPanel, TService> : LinkedListBaseController
        where TPanel : WizardPanelControl, new()
    {
        protected TPanel _panel;
        protected TService _service;

        public LinkedListBaseController(TPanel panel)
        {
            this._panel = panel;
        }

        public virtual TPanel Panel { get { return this._panel; } }

        /// <summary>
        /// SetStepInactive clears _loaded, so OnLoad runs on the first activation and again on each
        /// activation that follows a deactivation, then OnActive runs and the panel is shown.
        /// </summary>
        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            //Only perform on load once
            if (!_loaded)
                OnLoad();

            // The stage name is the type name with every "Controller" removed, for example
            // ScanController becomes Scan.
            if (!ignoreTelemetry)
                AppRunner.Telemetry.EnterContextStage(GetType().Name.Replace("Controller", ""));

            OnActive();

            _panel.Visibility = Visibility.Visible;
        }

        public override void SetStepInactive()
        {
            _loaded = false;
            _panel.Visibility = Visibility.Hidden;
        }
    }
}
