/*
 * Builds the legal-agreement step. For an unregistered user it uses a different title and button
 * texts and adds four description paragraphs. Agreeing records acceptance in the setting for that
 * kind of user, saves it, and then either advances to the next discovery step or goes straight to
 * the main menu. Declining shuts the application down with EULA_DECLINED.
 */
using DotNetPLog;
using SeltaRio.Controllers.DiscoveryPhaseControllers;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Properties;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using System;
using SeltaRio.Manager;

namespace SeltaRio.Services.DiscoveryPhaseSteps
{
    public class EulaStepService : ServiceBase<EulaStepController, EulaStepViewModel>
    {
        public EulaStepService(EulaStepController controller) : base(controller) { }

        public override EulaStepViewModel GetViewModel()
        {
            // The user kind is read once here and reused for the title and the paragraphs, but the
            // initializer reads MetaFileHelper again for the button texts.
            bool isUnregisteredCollector = MetaFileHelper.IsUnregisteredUser;
            string title = isUnregisteredCollector ? Strings.GetString(Strings.StringIndex.PE_DEFINITION) : Strings.GetString(Strings.StringIndex.LEGAL_AGREEMENT);
            string terms = Strings.GetString(Strings.StringIndex.LEGAL_AGREEMENT_AGREEMENT);
            string ceip = Strings.GetString(Strings.StringIndex.TELEMETRY);

            var viewModel = new EulaStepViewModel()
            {
                Title = title,
                TelemetryTitle = ceip,
                Terms = terms,
                CancelButtonText = MetaFileHelper.IsUnregisteredUser ? Strings.GetString(Strings.StringIndex.EXIT_APP) : Strings.GetString(Strings.StringIndex.DISAGREE_AND_CLOSE),
                ConfirmButtonText = MetaFileHelper.IsUnregisteredUser ? Strings.GetString(Strings.StringIndex.PE_ACCEPT) : Strings.GetString(Strings.StringIndex.AGREE),
                IsUnregistered = MetaFileHelper.IsUnregisteredUser
            };

            if (isUnregisteredCollector)
            {
                viewModel.ClipboardDescription = Strings.GetString(Strings.StringIndex.PE_DEFINITION_P2);
                viewModel.FolderDescription = Strings.GetString(Strings.StringIndex.PE_DEFINITION_P3);
                viewModel.CloudDescription = Strings.GetString(Strings.StringIndex.PE_DEFINITION_P1);
                viewModel.PeopleDescription = Strings.GetString(Strings.StringIndex.PE_DEFINITION_P4);
            }

            Action<object> executeEulaAccepted = (x) => EulaAccepted();
            viewModel.AgreeWithTerms = new RelayCommand(executeEulaAccepted);
            Action<object> executeCancel = (x) => AppRunner.ShutdownApplication(Utility.Enums.ExitCodes.EULA_DECLINED);
            viewModel.DisagreeWithTerms = new RelayCommand(executeCancel);
            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Registered and unregistered users have separate acceptance flags, so accepting one kind
        /// of agreement does not count as accepting the other.
        /// </summary>
        private void EulaAccepted()
        {
            bool isUnregisteredCollector = MetaFileHelper.IsUnregisteredUser;

            if (isUnregisteredCollector)
            {
                Settings.Default.EulaPEAccepted = true;
            }
            else
            {
                Settings.Default.EulaAccepted = true;
            }

            Settings.Default.Save();
            // Another step is needed while no software-update choice has been made, or while
            // telemetry is not yet accepted and its feature toggle is on.
            var nextStepNeeded = AppRunner.SoftwareUpdate == SoftwareUpdateManager.SoftwareUpdateStatus.NotSpecified || (!AppRunner.TelemetryAccepted && AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI"));
            // The controller also advances when a registered user with a detected meta file has
            // not yet confirmed identity. For example, an unregistered user whose update status is
            // already set and whose telemetry is accepted goes straight to the main menu.
            if ((!AppRunner.IdentityConfirm && MetaFileHelper.MetaFileDetected && !isUnregisteredCollector) | nextStepNeeded)
            {
                _controller.GoNext();
            }
            else
            {
                AppRunner.ProceedToMainMenu();
            }
        }
    }
}
