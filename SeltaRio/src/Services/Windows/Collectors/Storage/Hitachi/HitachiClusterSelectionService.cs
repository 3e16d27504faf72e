/*
 * Builds and drives the Hitachi cluster-selection step of the collector wizard. GetViewModel fills
 * a ClusterSelectionViewModel with localized labels, an empty secure password field and a
 * performance flag, wires Cancel to reset the collector and Next to GoNextStep, and keeps the
 * result in the shared _viewModel. GetTarget and GetCredentialsResponseModel later read the
 * address, user name and password back from that same instance, so GetViewModel has to run first.
 * The performance-collection choice is written to AppRunner.Settings when the view model is built
 * and again when Next is pressed.
 */
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Controls.Windows;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Collectors;
using DotNetPLog;
using static DotNetPLog.Strings;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Windows.Collectors.Storage.Hitachi
{
    public class HitachiClusterSelectionService : CredentialsServiceBase<HitachiClusterSelectionController, ClusterSelectionViewModel>
    {
        public HitachiClusterSelectionService(HitachiClusterSelectionController controller) : base(controller)
        {
        }

        /// <summary>
        /// A new view model is built only for CollectionType.Hitachi; for any other value the
        /// already stored _viewModel is reused and only its type, flag and Next command are
        /// updated.
        /// </summary>
        public ClusterSelectionViewModel GetViewModel(CollectionType collectionType)
        {
            if (collectionType == CollectionType.Hitachi)
            {
                _viewModel = GetHitachiViewModel();
            }

            _viewModel.CollectionType = collectionType;
            // Mirrors the initial flag into the settings, so later code sees a value even if the
            // user never presses Next.
            AppRunner.Settings.WithPerformanceCollection = _viewModel.WithPerformanceCollection;

            _viewModel.NextButtonAction = new Models.Commands.RelayCommand(x =>
            {
                GoNextStep(_viewModel);
            });

            return _viewModel;
        }

        public string GetTarget()
        {
            return _viewModel.AddressText;
        }

        /// <summary>
        /// Reads the user name and the secure password value straight from the stored view model,
        /// so it reflects whatever the user has typed at the moment of the call.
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

        private ClusterSelectionViewModel GetHitachiViewModel()
        {
            var viewModel = new ClusterSelectionViewModel()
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
                WithPerformanceCollection = IsPerformanceAvailable(CollectionType.Hitachi)
            };

            if (IsLimitedPreview(CollectionType.Hitachi))
            {
                viewModel.NetAppLimitedPreviewMessage = Strings.GetString(StringIndex.HITACHILIMITEDGA);
            }

            viewModel.CancelButtonAction = new RelayCommand(x =>
            {
                AppRunner.ResetCollectorProcess();
            });

            return viewModel;
        }

        /// <summary>
        /// Returns true only for Hitachi. When true, the Hitachi limited-preview text is shown
        /// through the NetAppLimitedPreviewMessage property.
        /// </summary>
        private bool IsLimitedPreview(CollectionType collectionType)
        {
            if (collectionType == CollectionType.Hitachi)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only Hitachi yields true, and that value becomes the default of
        /// WithPerformanceCollection.
        /// </summary>
        private bool IsPerformanceAvailable(CollectionType collectionType)
        {
            switch (collectionType)
            {
                case CollectionType.Hitachi:
                    return true;

                default:
                    break;
            }

            return false;
        }

        public void GoNextStep(ClusterSelectionViewModel viewModel)
        {
            // The flag is copied again because the user may have toggled it after GetViewModel
            // first wrote it.
            AppRunner.Settings.WithPerformanceCollection = viewModel.WithPerformanceCollection;

            _controller.GoNext();
        }
    }
}
