/*
 * Shows a titled message that asks whether to continue and reports the answer. The answer is read
 * straight from the view model the service built.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ErrorModals;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.ErrorServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ErrorControllers
{
    [ExcludeFromCodeCoverage]
    public class ContinueInputController : BaseModalController<ContinueInputModal, ContinueInputService>
    {
        public ContinueInputController(string title, string body) : base()
        {
            _service = new ContinueInputService(this);
            _modal = new ContinueInputModal()
            {
                DataContext = _service.GetViewModel(title, body)
            };
        }

        public bool GetResult()
        {
            // This is a hard cast, so a DataContext of any other type throws instead of returning
            // a value, and a null DataContext fails on the property read.
            return ((ContinueInputViewModel)_modal.DataContext).Continue;
        }
    }
}
