/*
 * The service builds the view model from the target name, and both OpenModal forms show the window
 * as a blocking dialog. The out-parameter form returns whatever SelectedOption holds on the
 * window's DataContext once the dialog has closed.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ConnectToEvteToModals;
using SeltaRio.Models.ViewModels.Modals.ConnectToEvteToViewModels;
using SeltaRio.Services.Modals.ConnectToEvteToServices;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectToEvteToControllers
{
    /// <summary>
    /// Modal prompt that asks how to treat a EvteTo server's SSL certificate.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EvtetoSslCertificateOptionSelectionController:BaseModalController<EvteToSslCertificateOptionSelectionModal, EvtetoSslCertificateOptionSelectionService>
    {
        #region Constructors
        public EvtetoSslCertificateOptionSelectionController(string targetName)
        {
            _service = new EvtetoSslCertificateOptionSelectionService(this);
            _modal = new EvteToSslCertificateOptionSelectionModal
            {
                DataContext = _service.GetViewModel(targetName)
            };
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Uses ShowDialog rather than the base class's Show, so this call blocks until the prompt
        /// closes.
        /// </summary>
        public override void OpenModal()
        {
            if (_modal == null)
                return;
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }
        public void OpenModal(out EvtetoSslCertificateOption option)
        {
            if (_modal == null)
            {
                // With no window there is nothing to ask, so NONE is returned without touching the
                // stack.
                option = EvtetoSslCertificateOption.NONE;
                return;
            }

            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
            // The cast throws InvalidCastException if DataContext is not that view model type. The
            // read happens only after ShowDialog returns.
            option = ((EvtetoSslCertificateOptionSelectionViewModel)_modal.DataContext).SelectedOption;
        }
        public override void CloseModal()
        {
            if (_modal == null)
                return;
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
        #endregion
    }
}
