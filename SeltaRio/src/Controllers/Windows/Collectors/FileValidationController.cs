/*
 * Builds the file-validation step, binding its panel in the constructor to the service's view
 * model for the given scan type, so the type must be known when the step is created.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors.Shared;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class FileValidationController : LinkedListBaseController<_FileValidation, FileValidationService>
    {
        public FileValidationController(CollectionType scanType) : base(new _FileValidation())
        {
            _service = new FileValidationService(this);
            _panel.DataContext = _service.GetViewModel(scanType);
        }
    }
}
