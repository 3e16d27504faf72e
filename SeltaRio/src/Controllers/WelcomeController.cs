/*
 * Creates the welcome window with its service and binds the service's view model. UpdateLanguage
 * asks the service for the view model again and rebinds it, so the bindings pick up the new
 * language.
 */
using SeltaRio.Controllers.Windows.Base;
using SeltaRio.Controls.Windows.Introduction;
using SeltaRio.Services.Windows;

namespace SeltaRio.Controllers
{
    public class WelcomeController : WindowControllerBase<WelcomeWindow, WelcomeService>
    {
        public WelcomeController() : base(new WelcomeWindow())
        {
            _service = new WelcomeService(this);

            _window.DataContext = _service.GetViewModel();
        }

        public void UpdateLanguage()
        {
            _window.DataContext = _service.GetViewModel();
        }
    }
}
