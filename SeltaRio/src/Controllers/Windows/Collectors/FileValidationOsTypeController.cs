/*
 * Builds the OS-type file-validation step and binds its panel to the service's view model at
 * construction; it holds no other state.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors.Shared;


namespace SeltaRio.Controllers.Windows.Collectors
{
    public class FileValidationOsTypeController : LinkedListBaseController<_FileValidationOsType, FileValidationOsTypeService>
    {
        public FileValidationOsTypeController() : base(new _FileValidationOsType())
        {
            _service = new FileValidationOsTypeService(this);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
