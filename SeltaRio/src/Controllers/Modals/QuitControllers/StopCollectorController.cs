/*
 * Asks whether the collector should be stopped, with wording chosen by the given exit code. The
 * dialog blocks, and the StopCollector flag is read afterwards. Opening and closing keep
 * AppRunner's window stack in step.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.QuitServices;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.QuitControllers
{
    [ExcludeFromCodeCoverage]
    public class StopCollectorController : BaseModalController<StopCollectorModal, StopCollectorService>
    {
        public StopCollectorController(ExitCodes code) : base()
        {
            _service = new StopCollectorService(this);
            _modal = new StopCollectorModal()
            {
                DataContext = _service.GetViewModel(code)
            };
        }

        /// <summary>
        /// Public and settable, so code holding the controller can record the choice while the
        /// dialog is open.
        /// </summary>
        public bool StopCollector { get; set; }

        /// <summary>
        /// Returns false unless something set StopCollector before the dialog closed, since the
        /// flag is only read after OpenModal returns.
        /// </summary>
        public bool ShowWarning()
        {
            OpenModal();
            return StopCollector;
        }

        /// <summary>
        /// A missing window makes this a no-op. Otherwise the window is pushed onto the stack
        /// first, because ShowDialog blocks.
        /// </summary>
        public override void OpenModal()
        {
            if (_modal == null)
            {
                return;
            }
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }

        public override void CloseModal()
        {
            if (_modal == null)
            {
                return;
            }
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
    }
}
