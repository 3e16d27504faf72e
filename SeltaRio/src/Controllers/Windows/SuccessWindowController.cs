/*
 * Wraps the success window as a linked step; binding waits for LoadViewModel, which sets the view
 * model and then the message.
 */
namespace SeltaRio.Controllers.Windows
{
using SeltaRio.Services.Windows;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows;
using SeltaRio.Utility.Enums;

    /// <summary>
    /// Controller for the success window
    /// </summary>
    public class SuccessWindowController : LinkedListBaseController<SuccessWindow, SuccessWindowService>
    {
        /// <summary>
        /// Constructor for the controller
        /// </summary>
        public SuccessWindowController() :base(new SuccessWindow())
        {
            _service = new SuccessWindowService(this);
        }
        /// <summary>
        /// Must be called after construction, since the constructor binds nothing; SetMessage runs
        /// once the DataContext is set.
        /// </summary>
        public void LoadViewModel()
        {
            _panel.DataContext = _service.GetViewModel();
            _panel.SetMessage();
        }
    }
}
