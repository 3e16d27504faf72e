using SeltaRio.Services.Modals.Base;

using System.Windows.Controls;

namespace SeltaRio.Controllers.Base
{
    /// <summary>
    /// Abstract controller for GUI controls (UserControls, Frames, other Panels, etc.)
    /// Requires a panel for use with WindowController.
    /// Does not require a checkbox.
    /// </summary>
    /// <typeparam name="TPanel">UserControl to display for this controller</typeparam>
    /// <typeparam name="TService">Service to perform logic for this controller</typeparam>
    public abstract class ControlBaseController<TPanel, TService>
        where TPanel : UserControl, new()
        where TService : BaseModalService
    {
        /// <summary>
        /// Assigned once by the constructor from the caller's instance.
        /// </summary>
        protected TPanel _panel;
        /// <summary>
        /// Left for derived constructors to assign; it stays null until they do.
        /// </summary>
        protected TService _service;

        public ControlBaseController(TPanel panel)
        {
            _panel = panel;
        }

        /// <summary>
        /// Virtual, so derived controllers may expose a different panel.
        /// </summary>
        public virtual TPanel Panel { get { return _panel; } }
    }
}
