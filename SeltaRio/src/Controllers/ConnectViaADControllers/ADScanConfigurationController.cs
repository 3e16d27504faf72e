/*
 * Controls the directory scan configuration dialog: the service's view model is bound once at
 * construction. OpenModal and CloseModal push and pop the window on AppRunner's window stack
 * around showing and hiding it.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Services.Modals.ConnectViaADServices;
using System.Diagnostics.CodeAnalysis;

using SeltaRio.SyvoVel.ADScanConfiguration;
namespace SeltaRio.Controllers.ConnectViaADControllers
{
    [ExcludeFromCodeCoverage]
    public class ADScanConfigurationController : BaseModalController<ADScanConfigurationModal, ADScanConfigurationService>
    {
        public ADScanConfigurationController()
        {
            _service = new ADScanConfigurationService(this);
            _modal = new ADScanConfigurationModal
            {
                DataContext = _service.GetViewModel()
            };
        }

        public override void OpenModal()
        {
            if (_modal == null)
            {
                return;
            }

            // The window goes on the stack before Show. Show is modeless and returns at once, so
            // the caller carries on while the dialog is open.
            AppRunner.AddWindowToStack(_modal);
            _modal.Show();
        }

        public override void CloseModal()
        {
            if (_modal == null)
            {
                return;
            }

            AppRunner.RemoveWindowFromStack(_modal);
            // Hide keeps the window instance alive, so the same modal can be opened again. A
            // closed WPF window cannot be shown again.
            _modal.Hide();
        }
    }
}
