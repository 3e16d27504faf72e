/*
 * Builds the introduction window's view model, creating a new one on each call. The unregistered
 * flag is read from MetaFileHelper, and the title is fixed regardless of that flag.
 */
using SeltaRio.Controllers.Windows;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Windows.Introduction;
using SeltaRio.Services.Windows.Base;

namespace SeltaRio.Services.Windows
{
    public class IntroductionService : ServiceBase<IntroductionController, IntroductionViewModel>
    {
        public IntroductionService(IntroductionController controller) : base(controller)
        { }

        public override IntroductionViewModel GetViewModel()
        {
            _viewModel = new IntroductionViewModel();
            _viewModel.IsUnregistered = MetaFileHelper.IsUnregisteredUser;

            _viewModel.Title = "GartaTro Personal Edition – Unregistered";
            return _viewModel;
        }
    }
}
