/*
 * Builds the main menu view model afresh on each call, copying the unregistered-user flag. The
 * title is fixed and is the same whether or not the user is registered.
 */
using SeltaRio.Controllers.Windows;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Services.Windows.Base;

namespace SeltaRio.Services.Windows
{
    public class MainMenuService : ServiceBase<MainMenuController, MainMenuViewModel>
    {
        public MainMenuService(MainMenuController controller) : base(controller)
        { }

        public override MainMenuViewModel GetViewModel()
        {
            _viewModel = new MainMenuViewModel();
            _viewModel.IsUnregistered = MetaFileHelper.IsUnregisteredUser;

            _viewModel.Title = "GartaTro Personal Edition – Unregistered";
            return _viewModel;
        }
    }
}
