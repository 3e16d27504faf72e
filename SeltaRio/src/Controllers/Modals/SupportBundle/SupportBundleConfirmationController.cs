/*
 * Controller for the support-bundle confirmation modal; the window is built at construction with
 * the service's view model as its DataContext.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.SupportBundle;
using SeltaRio.Services.Modals.SupportBundle;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Controllers.Modals.SupportBundle
{
    [ExcludeFromCodeCoverage]
    public class SupportBundleConfirmationController : BaseModalController<SupportBundleConfirmationModal, SupportBundleConfirmationService>
    {
        #region Constructors
        public SupportBundleConfirmationController()
        {
            _service = new SupportBundleConfirmationService(this);
            _modal = new SupportBundleConfirmationModal();
            _modal.DataContext = _service.GetViewModel();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns the window itself. Showing it through this reference instead of OpenModal skips
        /// AppRunner's window stack.
        /// </summary>
        public Window GetModal()
        {
            return _modal;
        }
        #endregion
    }
}
