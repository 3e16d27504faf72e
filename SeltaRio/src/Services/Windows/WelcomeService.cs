/*
 * Supplies the welcome window's view model: localized titles and version text, the language list
 * with the current culture preselected, and a logo chosen by registration state. The SetLanguage
 * command applies the chosen language and asks the controller to refresh, and GetStarted moves the
 * collector on through AppRunner. The built model is also kept in the base class's _viewModel.
 */
using System.Windows.Media;

using SeltaRio.Controllers;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Windows;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using DotNetPLog;

namespace SeltaRio.Services.Windows
{
    /// <summary>
    /// Provides services for <see cref="WelcomeController"/>.
    /// </summary>
    public class WelcomeService : ServiceBase<WelcomeController, WelcomeViewModel>
    {
        /// <summary>
        /// Captured at construction and updated by SetLanguage. GetViewModel preselects it, so a
        /// rebuilt model keeps the last language chosen.
        /// </summary>
        private string _languageCode;

        /// <inheritdoc/>
        public WelcomeService(WelcomeController controller) : base(controller)
        {
            _languageCode = LanguageHelper.GetCultureString();
        }

        /// <inheritdoc/>
        public override WelcomeViewModel GetViewModel()
        {

            WelcomeViewModel viewModel = new WelcomeViewModel()
            {
                WindowTitle = Strings.GetString(Strings.StringIndex.WelcomeWindowTitle),
                ApplicationTitle = Strings.GetString(Strings.StringIndex.WelcomeApplicationTitle),
                VersionText = string.Format(Strings.GetString(Strings.StringIndex.WelcomeVersionText), MetaFileHelper.VersionNumber),
                Languages = LanguageHelper.GetLanguages(),
                GetStartedButtonText = Strings.GetString(Strings.StringIndex.WelcomeGetStartedButton),
                SelectedLanguage = _languageCode,
                PoweredByText = string.Format(Strings.GetString(Strings.StringIndex.WelcomePoweredBy)),
                IsUnregistered = MetaFileHelper.IsUnregisteredUser,
                Title = "GartaTro Personal Edition – Unregistered"
            };

            ImageSource imageSource;
            // Unregistered users get the PE logo and everyone else the standard logo; both helpers
            // fill imageSource through an out parameter.
            if (MetaFileHelper.IsUnregisteredUser)
            {
                MetaFileHelper.GetLogoPE(out imageSource);
            }
            else
            {
                MetaFileHelper.GetLogo(out imageSource);
            }

            viewModel.Logo = imageSource;

            // Both lambdas read viewModel.SelectedLanguage when invoked, not when built, so they
            // act on the current selection. The command is disabled while that value is null or
            // empty.
            System.Predicate<object> canSetLanguage = new System.Predicate<object>(x => !string.IsNullOrEmpty(viewModel.SelectedLanguage));
            System.Action<object> setLanguageAction = new System.Action<object>(x => SetLanguage(viewModel.SelectedLanguage));
            viewModel.SetLanguage = new RelayCommand(canSetLanguage, setLanguageAction);

            System.Action<object> startCollector = new System.Action<object>(x => GoNext());
            viewModel.GetStarted = new RelayCommand(startCollector);

            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Progresses the collector to the preparation phase
        /// </summary>
        private void GoNext()
        {
            AppRunner.ProceedToIntroductionPhase();
        }

        private void SetLanguage(string selectedLanguage)
        {
            // The language is applied first and stored next, so the controller's UpdateLanguage
            // refresh and any later GetViewModel both see the new code.
            LanguageHelper.SetLanguage(selectedLanguage);
            _languageCode = selectedLanguage;
            _controller.UpdateLanguage();
        }
    }
}
