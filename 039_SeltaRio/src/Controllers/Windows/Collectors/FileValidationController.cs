using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors;
using SeltaRio.Controls.Pages.Collectors.Storage.Compellent;
using SeltaRio.Controls.Pages.Collectors.Storage.EMC.PowerMax;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Pages.Collectors.Storage.Compellent;
using SeltaRio.Services.Pages.Collectors.Storage.PowerMax;
using SeltaRio.Services.Windows.Collectors.Shared;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Extensions;

namespace SeltaRio.Controllers.Windows.Collectors
{
    /// <summary>
    /// Wizard step that validates the selected files, with a view model chosen by the scan type.
    /// </summary>
    public class FileValidationController : LinkedListBaseController<_FileValidation, FileValidationService>
    {
        public FileValidationController(CollectionType scanType) : base(new _FileValidation())
        {
            _service = new FileValidationService(this);
            _panel.DataContext = _service.GetViewModel(scanType);
        }
    }
}
