/*
 * Builds the splash screen's view model. Each call creates a new one carrying the version number
 * and a collector type, either public edition or normal, chosen by the unregistered-user flag in
 * AppRunner's meta configuration.
 */
using SeltaRio.Controllers.Windows.Introduction.SplashScreen;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Windows.Introduction.SplashScreen;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using System;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Services.Windows.Introduction.SplashScreen
{
    [ExcludeFromCodeCoverage]
    public class SplashScreenService : ServiceBase<SplashScreenController, SplashScreenViewModel>
    {
        public SplashScreenService(SplashScreenController controller) : base(controller)
        {
        }

        public override SplashScreenViewModel GetViewModel()
        {
            // A new instance replaces _viewModel on every call, so nothing from an earlier call
            // carries over.
            _viewModel = new SplashScreenViewModel();
            _viewModel.Version = MetaFileHelper.VersionNumber;

            // Unregistered users get the PublicEdition type; everyone else gets Normal.
            if (AppRunner.MetaConfiguration.IsUnregisteredUser)
            {
                _viewModel.CollectorType = CollectorType.PublicEdition;
            }
            else
            {
                _viewModel.CollectorType = CollectorType.Normal;
            }

            return _viewModel;
        }
    }
}
