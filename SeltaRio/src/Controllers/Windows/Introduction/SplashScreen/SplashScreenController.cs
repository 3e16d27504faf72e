/*
 * Builds the splash screen window and binds it to the view model of a SplashScreenService created
 * with this controller.
 */
namespace SeltaRio.Controllers.Windows.Introduction.SplashScreen
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Windows.Base;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Controls.Windows.Introduction.SplashScreen;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Windows.Introduction.SplashScreen;
using SeltaRio.Services.Windows.Introduction.SplashScreen;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

    /// <summary>
    /// SplashScreen Controller
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SplashScreenController : WindowControllerBase<CorporateSplashScreenWindow, SplashScreenService>
    {
        /// <summary>
        ///  Constructor
        /// </summary>
        public SplashScreenController() : base(new CorporateSplashScreenWindow())
        {
            // The service is given this controller, and the window already exists from the base
            // constructor when its view model is bound on the next line.
            _service = new SplashScreenService(this);
            _window.DataContext = _service.GetViewModel();
        }
    }
}
