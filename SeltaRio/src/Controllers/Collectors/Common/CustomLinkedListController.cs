using System;
using System.Diagnostics.CodeAnalysis;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controllers.Collectors.Common
{
    /// <summary>
    /// An abstract base class that doesn't use services and supplies the panel. Used
    /// for creating inline LinkedListControllers. Best to use these for non-MVVM screens.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class CustomLinkedListController : LinkedListBaseController
    {
        protected WizardPanelControl _panel;

        // used for adding backing panels. Not a shared secondary
        // controller. Allows us to share panels. Keeps it simple.
        public LinkedListBaseController SecondaryController { get; set; }

        /// <summary>
        /// The panel is owned by the controller and is shown or hidden through its Visibility.
        /// </summary>
        public CustomLinkedListController(WizardPanelControl panel)
        {
            _panel = panel;
        }

        public WizardPanelControl Panel
        {
            get
            {
                return _panel;
            }
        }

        /// <summary>
        /// Loads on first activation or after a deactivation, since SetStepInactive clears _loaded.
        /// The ignoreTelemetry flag is not used, and the telemetry stage is always entered under
        /// the type name without "Controller".
        /// </summary>
        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            if (!_loaded)
            {
                OnLoad();
            }

            AppRunner.Telemetry.EnterContextStage(this.GetType().Name.Replace("Controller", ""));
            OnActive();
            _panel.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Resetting _loaded makes the next activation call OnLoad again.
        /// </summary>
        public override void SetStepInactive()
        {
            _loaded = false;
            _panel.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
