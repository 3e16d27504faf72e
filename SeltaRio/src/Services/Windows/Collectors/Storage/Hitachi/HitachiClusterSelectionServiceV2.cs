/*
 * Sets up the Hitachi cluster-selection step with the collection type fixed to Hitachi.
 * GetViewModel builds the view model with performance collection on and the limited-preview
 * message always set, stores it in _viewModel, and mirrors the performance flag into
 * AppRunner.Settings. Next runs GoNextStep, which copies the flag again before the controller
 * advances, and Cancel resets the collector process. GetCredentialsResponseModel reads the user
 * name and password from the stored view model, so it depends on GetViewModel having run.
 */
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Controls.Windows;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Collectors;
using DotNetPLog;
using static DotNetPLog.Strings;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Utility.Enums;
using System.Security;

namespace SeltaRio.Services.Windows.Collectors.Storage.Hitachi
{
    public class HitachiClusterSelectionServiceV2 : CredentialsServiceBase<HitachiClusterSelectionControllerV2, ClusterSelectionViewModel>
    {
        public HitachiClusterSelectionServiceV2(HitachiClusterSelectionControllerV2 controller, StateManager stateManager) : base(controller)
        {
        }

        public ClusterSelectionViewModel GetViewModel()
        {
            _viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(StringIndex.CUSTOMERINSTRUCTIONS3),
                ConfigAndPerformanceLabel = Strings.GetString(StringIndex.FULLACCESS),
                ConfigOnlyLabel = Strings.GetString(StringIndex.CONFIGURATIONONLY),
                AddressLabel = Strings.GetString(StringIndex.ADDRESSHUS),
                UsernameLabel = Strings.GetString(StringIndex.USERNAME),
                CancelButtonText = Strings.GetString(StringIndex.CANCEL),
                DurationLabel = Strings.GetString(StringIndex.DURATION),
                NextButtonText = Strings.GetString(StringIndex.NEXT),
                Password = new Models.Classes.SecureStringField(),
                WithPerformanceCollection = true
            };

            // The limited-preview message is assigned unconditionally, so it is always shown for
            // this step.
            _viewModel.NetAppLimitedPreviewMessage = Strings.GetString(StringIndex.HITACHILIMITEDGA);

            _viewModel.CancelButtonAction = new Models.Commands.RelayCommand(x =>
            {
                AppRunner.ResetCollectorProcess();
            });

            _viewModel.CollectionType = CollectionType.Hitachi;
            // Writes the default flag, true, to the settings before any user action, so the
            // settings are never left without a value while this step is open.
            AppRunner.Settings.WithPerformanceCollection = _viewModel.WithPerformanceCollection;

            _viewModel.NextButtonAction = new Models.Commands.RelayCommand(x =>
            {
                GoNextStep(_viewModel);
            });

            return _viewModel;
        }

        /// <summary>
        /// Values are taken from _viewModel at call time, so the credentials are whatever the form
        /// holds when the controller asks for them.
        /// </summary>
        public override CredentialsResponseModel GetCredentialsResponseModel()
        {
            var responseModel = new CredentialsResponseModel()
            {
                UserName = _viewModel.UsernameText,
                Password = _viewModel.Password.Value
            };

            return responseModel;
        }

        public void GoNextStep(ClusterSelectionViewModel viewModel)
        {
            // The flag is re-read here because the user can switch between full access and
            // configuration-only after the view model was built.
            AppRunner.Settings.WithPerformanceCollection = viewModel.WithPerformanceCollection;

            _controller.GoNext();
        }
    }
}
