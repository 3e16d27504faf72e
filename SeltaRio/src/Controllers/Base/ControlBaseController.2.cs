/*
 * Generic base that pairs a UserControl panel with a BaseModalService-derived service; the panel
 * comes from the constructor, and subclasses assign _service.
 */
using SeltaRio.Services.Modals.Base;
using System.Windows.Controls;

namespace SeltaRio.Controllers.Base
{
    public abstract class ControlBaseController<TPanel, TService>
        where TPanel : UserControl, new()
        where TService : BaseModalService
    {
        protected TPanel _panel;
        protected TService _service;
        

        public ControlBaseController(TPanel panel)
        {
            this._panel = panel;
        }

        public virtual TPanel Panel { get { return this._panel; } }
    }
}
