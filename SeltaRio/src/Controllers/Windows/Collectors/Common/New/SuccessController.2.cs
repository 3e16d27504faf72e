#nullable disable
#pragma warning disable
using System.Diagnostics.CodeAnalysis;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared.New;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.Shared.New;
using SeltaRio.Services.Collectors.State;

using Services = SeltaRio.Services;

namespace SeltaRio.Controllers.Windows.Collectors.Common.New
{
    /// <summary>
    /// Controller class for SuccessControl.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SuccessController : LinkedListBaseController<_SuccessControl, SuccessService>
    {
        #region Fields

        private readonly IStateManager _stateManager;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SuccessController" /> class.
        /// </summary>
        /// <param name="stateManager">Object of type <see cref="IStateManager" />.</param>
        public SuccessController(IStateManager stateManager)
            : this(stateManager, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuccessController" /> class.
        /// </summary>
        /// <param name="stateManager">Object of type <see cref="IStateManager" />.</param>
        /// <param name="options">Object of type <see cref="SuccessOptions" />.</param>
        public SuccessController(IStateManager stateManager, SuccessOptions options)
            : base(new _SuccessControl())
        {
            // Kept for the lifetime of the controller.
            _stateManager = stateManager;

            // The service gets the same state manager as this controller. Options are null when
            // the one-argument constructor is used.
            _service = new Services.Collectors.Shared.New.SuccessService(_stateManager, options);
        }

        #endregion

        /// <summary>
        /// On active method.
        /// </summary>
        protected override void OnActive()
        {
            // Rebuilt on every activation rather than once in the constructor, so the page shows
            // the collection state as it is when the wizard reaches this step, not when the
            // controller was created.
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
