/*
 * File validation step whose view model is built once, at construction, for the scan type passed
 * in; the state manager parameter is not passed to the service.
 */
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class FileValidationControllerV2 : CustomLinkedListController
    {
        private FileValidationServiceV2 _service;
        public FileValidationControllerV2(IStateManager stateManager, CollectionType scanType) : base(new _FileValidation())
        {
            _service = new FileValidationServiceV2(this);
            _panel.DataContext = _service.GetViewModel(scanType);
        }
    }
}
