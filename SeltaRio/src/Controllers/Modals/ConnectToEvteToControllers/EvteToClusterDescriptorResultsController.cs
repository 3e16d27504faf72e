/*
 * The service is created first and builds the window's DataContext from the cluster array. The
 * user's choice travels through _intent. CloseModal(intent) stores it before closing, and the
 * out-parameter OpenModal blocks in ShowDialog and reads it back once the window is gone.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ConnectToEvteToModals;
using SeltaRio.Services.Modals.ConnectToEvteToServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectToEvteToControllers
{
    /// <summary>
    /// Shows EvteTo cluster descriptors and records whether the user pressed OK or Cancel.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EvteToClusterDescriptorResultsController : BaseModalController<EvteToClusterDescriptorResultsModal, EvtetoClusterDescriptorsResultsService>
    {
        /// <summary>
        /// Keeps the enum's default value unless CloseModal(intent) runs. Closing the window any
        /// other way therefore reports that default, or the last intent stored.
        /// </summary>
        MessageBoxPromptResultOkCancel _intent;

        #region Constructors
        public EvteToClusterDescriptorResultsController(EvtetoClusterDescriptor[] clusters)
        {
            _service = new EvtetoClusterDescriptorsResultsService(this);
            _modal = new EvteToClusterDescriptorResultsModal
            {
                DataContext = _service.GetViewModel(clusters)
            };
        }
        #endregion
        #region Public Methods
        public override void OpenModal()
        {
            if (_modal == null)
                return;
            AppRunner.AddWindowToStack(_modal);
            _modal.Show();
        }
        public void OpenModal(out MessageBoxPromptResultOkCancel intent)
        {
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
            intent = _intent;
        }
        public override void CloseModal()
        {
            if (_modal == null)
                return;
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
        public void CloseModal(MessageBoxPromptResultOkCancel intent)
        {
            _intent = intent;
            // Here the window closes before it leaves AppRunner's stack, the reverse of the
            // parameterless CloseModal.
            _modal.Close();
            AppRunner.RemoveWindowFromStack(_modal);
        }
        #endregion
    }
}
