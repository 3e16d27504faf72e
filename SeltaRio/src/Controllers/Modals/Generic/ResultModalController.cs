/*
 * Shows a result modal whose view model the service builds from the given model.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Generic;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Services.Modals.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.Generic
{

    [ExcludeFromCodeCoverage]
    public class ResultModalController : BaseModalController<ResultModal, ResultModalService>
    {
        public ResultModalController(ResultModalModel model) : base()
        {
            _service = new ResultModalService(this);
            _modal = new ResultModal();
            
            // The model is passed through the service instead of being bound directly, so what
            // gets displayed is the service's view model.
            var vm = _service.GetViewModel(model);
            _modal.DataContext = vm;
        }
    }
}
