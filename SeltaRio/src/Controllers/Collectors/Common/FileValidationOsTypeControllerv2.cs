/*
 * OS-type file validation step that creates its service and binds the service's view model to its
 * panel once, at construction; the state manager argument is not used.
 */
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Shared;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class FileValidationOsTypeControllerV2 : CustomLinkedListController
    {
        private FileValidationOsTypeServiceV2 _service;
        public FileValidationOsTypeControllerV2(IStateManager stateManager) : base(new _FileValidationOsType())
        {
            _service = new FileValidationOsTypeServiceV2(this);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
