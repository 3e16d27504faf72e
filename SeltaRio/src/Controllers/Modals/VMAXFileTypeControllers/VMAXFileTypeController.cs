/*
 * Controller for the file-type modal. GetFileType shows the window as a blocking dialog and, once
 * it closes, returns the service's nullable answer.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.VMAXFileTypeModals;
using SeltaRio.Services.Modals.VMAXFileTypeServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Controllers.Modals.VMAXFileTypeControllers
{
    public class VMAXFileTypeController : BaseModalController<VMAXFileTypeModal, VMAXFileTypeService>
    {
        #region Constructors
        public VMAXFileTypeController()
        {
            _service = new VMAXFileTypeService(this, _modal);
            _modal = new VMAXFileTypeModal
            {
                DataContext = _service.GetViewModel()
            };
        }
        #endregion
        #region Public Methods
        public bool? GetFileType()
        {
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
            // Read only after ShowDialog returns, so the service answers from whatever state the
            // window left when it closed.
            return _service.GetFileType();
        }
        /// <summary>
        /// Shows the window modelessly and returns at once, so unlike GetFileType it yields no
        /// answer.
        /// </summary>
        public override void OpenModal()
        {
            if (_modal == null)
                return;
            AppRunner.AddWindowToStack(_modal);
            _modal.Show();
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
