/*
 * Controller for the VMAX family step, which creates its panel and service and binds the service's
 * view model as DataContext.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class VMAXFamilyController : LinkedListBaseController<_VMAXFamilyControl, VMAXFamilyService>
    {
        #region Constructor
        public VMAXFamilyController() : base(new _VMAXFamilyControl())
        {
            _service = new VMAXFamilyService(this);

            _panel.DataContext = _service.GetViewModel();

        }
        #endregion
    }
}
