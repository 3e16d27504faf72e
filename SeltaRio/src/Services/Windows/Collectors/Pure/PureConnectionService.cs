/*
 * Drives the Pure connection step: it builds and owns the cluster-selection view model, wires its
 * Back, Cancel, Next and header buttons, and turns the entered fields into a PureConfig. A feature
 * toggle decides whether the collector version comes from the state manager or is fixed at V1.
 * That version drives field visibility, Next enablement and which config fields are filled. On
 * Next the config goes to the collector session inside a progress modal, and a successful
 * connection is stored in the state manager before the controller advances. Key-based connections
 * use an RSA pair read from a file and a secrets vault, or generated when missing.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Pure;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Pure;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Modals.Pure;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Pure.Config;
using GartaTro.AssetType.Pure.Exception;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Models;
using GartaTro.Collector.Next;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.SecretsVault;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Services.Windows.Collectors.Pure
{
    public sealed class PureConnectionService : SslConnectionServiceBase<PureConnectionController, PureClusterSelectionViewModel>, IDisposable
    {
        private const string Purity526SupportUrl = "https://support.example/kbdoc/000231464";
        private const string Purity53SupportUrl = "https://support.example/kbdoc/000231459";
        /// <summary>
        /// Feature toggle name checked in several places. When it is off, every version lookup
        /// falls back to V1 and the Back button stays collapsed.
        /// </summary>
        private const string PureV2ToggleString = "06_22_37371_PURE_V2";
        /// <summary>
        /// State manager key holding the chosen CollectorVersionOptions. It is read only when the
        /// toggle above is on.
        /// </summary>
        private const string SelectedVersionOption = "VersionSelected";
        /// <summary>
        /// Location of the public key PEM under the local application data folder, set in the
        /// constructor. The matching private key is kept in the secrets vault, not in this file.
        /// </summary>
        private readonly string _publicKeyPath;
        /// <summary>
        /// Cached halves of the key pair, filled by LoadKeys or GenerateKeys and reused across
        /// later Next and Get Public Key clicks.
        /// </summary>
        private SecureString _privateKey;
        private string _publicKey;

        #region Privates
        private readonly PureConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;
        #endregion

        protected override string LogPrefix => "Pure";
        /// <summary>
        /// Composite format string with one placeholder, read by the base class for SSL
        /// verification.
        /// </summary>
        protected override string SslVerificationUrl => "https://{0}/api/";

        /// <summary>
        /// These four overrides let the base class read the entered address and read or write the
        /// SSL verification state, all held on the view model. GetAddress returns null when
        /// AddressText itself is null.
        /// </summary>
        protected override string GetAddress()
        {
            return _viewModel.AddressText?.Value;
        }

        protected override bool HasEndpointChanged()
        {
            return _viewModel.HasEndpointChanged();
        }

        protected override SslVerificationState GetSslVerificationState()
        {
            return _viewModel.SslVerificationState;
        }

        protected override void SetSslVerificationState(SslVerificationState state)
        {
            _viewModel.SslVerificationState = state;
        }

        public PureConnectionService
        (
            PureConnectionController controller,
            IStateManager stateManager,
            ISslVerificationService sslVerificationService,
            ITrace logger
        ) : base(controller, sslVerificationService, logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // The view model is built during construction, and SetViewModel reads the BaseLayout
            // entry from the state manager. That entry must therefore already be present when this
            // service is created.
            _viewModel = SetViewModel();
            _progressModalController = new ProgressModalController();
            _publicKeyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GartaTro/Pure_PublicKey.pem");
        }

        public override PureClusterSelectionViewModel GetViewModel()
        {
            return _viewModel;
        }

        /// <summary>
        /// Builds the help line with a manual link for the given version. V1 gets the first support
        /// link constant, and every other option, V3 included, gets the second.
        /// </summary>
        public static string GetParagraphTreeText(CollectorVersionOptions selectedVersion)
        {
            string supportUrl = selectedVersion == CollectorVersionOptions.V1 ? Purity526SupportUrl : Purity53SupportUrl;
            return $"If you don’t know where to find Issuer, Client ID, Key ID please <a href='{supportUrl}'>check our manual</a>.";
        }

        /// <summary>
        /// Creates the view model once and returns the existing one if already set. The BaseLayout
        /// header extra button is fetched before that check and repurposed as the Get Public Key
        /// button, which is why Back and Cancel collapse it again when leaving the page.
        /// </summary>
        private PureClusterSelectionViewModel SetViewModel()
        {
            // This toggle chooses between the localized fixed paragraphs and the key-based help
            // text. It also decides whether the Issuer, Client ID and Key ID popups get help text
            // or stay empty.
            var isNewKeyModalFeatureEnabled = AppRunner.IsFeatureToggleEnabled("04_2023_44558_Pure_NewKey");
            BaseCollectorLayout currentLayout = _stateManager.Get<BaseCollectorLayout>("BaseLayout");
            Button layoutButton = currentLayout.UserFlowHeaderExtraButton;

            if (_viewModel != null)
            {
                return _viewModel;
            }

            var viewModel = new PureClusterSelectionViewModel
            {
                AddressLabel = Strings.GetString(Strings.StringIndex.ADDRESS),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.FULL_COLLECTION_CONFIG_PERF),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.CONFIG_ONLY),
                DurationLabel = Strings.GetString(Strings.StringIndex.PERFORMANCE_COLLECTION_DURATION),
                UsernameLabel = Strings.GetString(Strings.StringIndex.USER_NAME),
                IsPerformanceOptionAvailable = true,
                NetAppLimitedPreviewMessage = Strings.GetString(Strings.StringIndex.THIS_FEATURE_IS_IN_LIMITED_PREVIEW),
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.PILOT_PASSWORD),
                    Value = new SecureString(),
                },
                ApplicationIdLabel = "Application ID",
                ApplicationIdVisibility = new NotifyObject<Visibility>(),
                PasswordVisibility = new NotifyObject<Visibility>(),
                UsernameVisibility = new NotifyObject<Visibility>(),
                DomainText = new NotifyObject<string>(),
                UsernameText = new NotifyObject<string>(),
                AddressText = new NotifyObject<string>(),
                InfoPopupText = string.Format(Strings.GetString(Strings.StringIndex.PURE_INFO_MENU_ITEM_HINT_TEXT), Purity53SupportUrl),
                IssuerPopupText = isNewKeyModalFeatureEnabled ? GetParagraphTreeText(CollectorVersionOptions.V2) : string.Empty,
                ClientIdPopupText = isNewKeyModalFeatureEnabled ? GetParagraphTreeText(CollectorVersionOptions.V2) : string.Empty,
                KeyIdPopupText = isNewKeyModalFeatureEnabled ? GetParagraphTreeText(CollectorVersionOptions.V2) : string.Empty,
            };

            if (isNewKeyModalFeatureEnabled)
            {
                viewModel.ParagraphOne = "Enter the DNS name or IP address of the array you want to scan (You may only scan one array at a time).";
                viewModel.ParagraphThree = GetParagraphTreeText(CollectorVersionOptions.V2);
            }
            else
            {
                viewModel.ParagraphOne = Strings.GetString(Strings.StringIndex.PURE_VIEWMODEL_PARAGRAPH_ONE);
                viewModel.ParagraphTwo = new NotifyObject<string>
                {
                    Value = Strings.GetString(Strings.StringIndex.CONFIGURATION_PERFORMANCE_PURE_COPY)
                };
                viewModel.ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.PURE_VIEWMODEL_PARAGRAPH_THREE), CollectionTypeHelper.Instance.GetSupportSite(CollectionType.Pure));
            }

            // Saves the endpoint baseline when the address field gains focus, before any edit.
            // Leaving the field runs OnServerAddressLostFocus asynchronously.
            viewModel.ServerAddressGotFocusCommand = new RelayCommand(_ => {
                viewModel.SaveEndpointBaseline();
            });

            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(OnServerAddressLostFocus);

            viewModel.Issuer.Title = "Issuer";
            viewModel.ClientId.Title = "Client ID";
            viewModel.KeyId.Title = "Key ID";

            ButtonObject backButton = new ButtonObject();
            backButton.Text = Strings.GetString(Strings.StringIndex.BACK);
            backButton.SetCommand(x =>
            {
                layoutButton.Visibility = Visibility.Collapsed;
                _controller.GoBack();
            }, x =>
            {
                return true;
            });
            // Back is shown only when the V2 toggle is on. Its handler hides the header button
            // before asking the controller to go back.
            backButton.Visibility.Value = AppRunner.IsFeatureToggleEnabled(PureV2ToggleString) ? Visibility.Visible : Visibility.Collapsed;
            backButton.IsDisabled.Value = false;
            viewModel.BackButton = backButton;

            ButtonObject cancelButton = new ButtonObject();
            cancelButton.Text = Strings.GetString(Strings.StringIndex.CANCEL);
            cancelButton.SetCommand(x =>
            {
                layoutButton.Visibility = Visibility.Collapsed;
                // Cancel abandons the whole collector run with no output rather than stepping back
                // a page.
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            }, x =>
            {
                return true;
            });
            cancelButton.IsDisabled.Value = false;
            viewModel.CancelButton = cancelButton;

            ButtonObject nextButton = new ButtonObject();
            nextButton.Text = Strings.GetString(Strings.StringIndex.NEXT);
            // CanDoNextButton is passed as the can-execute check, so the SSL state and the
            // required fields gate the connect attempt.
            nextButton.SetCommand(async x => await ConnectToTarget(viewModel), x => CanDoNextButton());
            nextButton.IsDisabled.Value = false;
            viewModel.NextButton = nextButton;

            ButtonObject nextButtonV2 = new ButtonObject();
            nextButtonV2.Text = "Get Public Key";
            nextButtonV2.SetCommand(async x => await ShowPublicKey());
            // Only the text and command are copied onto the layout's header button; nextButtonV2
            // itself is not stored on the view model.
            layoutButton.Content = nextButtonV2.Text;
            layoutButton.Command = nextButtonV2.Command;

            return viewModel;
        }


        /// <summary>
        /// Fills the duration dropdown with 1 hour, 3 hours, 24 hours and 7 days, then preselects
        /// the entry whose TotalHours is exactly 1. If none matched, FirstOrDefault would yield a
        /// default pair whose Key is TimeSpan.Zero.
        /// </summary>
        public void SetDurationOptions(PureClusterSelectionViewModel viewModel)
        {
            var hourToken = Strings.GetString(Strings.StringIndex.HOUR_TOKEN);

            var options = new List<KeyValuePair<TimeSpan, string>>();

            AddMinuteDurationToDropdown(options, hourToken);

            viewModel.DurationOptions = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == 1.0).Key;
        }


        /// <summary>
        /// Appends the entries in ascending order. The 24-hour entry is labelled with the hour
        /// token formatted with 24; only the 7-day entry uses the day token.
        /// </summary>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            var minuteToken = Strings.GetString(Strings.StringIndex.MINUTE_TOKEN);
            options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(1, 0, 0), string.Format(hourToken, 1)));

            processDurations(new[] { 3, 24 });

            var dayToken = Strings.GetString(Strings.StringIndex.DAY_TOKEN);
            options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(7, 0, 0, 0), string.Format(dayToken, 7)));

            void processDurations(int[] hourCounts)
            {
                foreach (var hours in hourCounts)
                {
                    var duration = new TimeSpan(hours, 0, 0);

                    options.Add(new KeyValuePair<TimeSpan, string>(duration, string.Format(hourToken, hours)));
                }
            }
        }

        /// <summary>
        /// Reads the performance checkbox once, before the modal starts, so the stored collection
        /// type reflects the moment Next was clicked. The work delegate forwards connection
        /// progress to the modal's reporter and shares the token source with the modal for
        /// cancellation.
        /// </summary>
        private async Task ConnectToTarget(PureClusterSelectionViewModel viewModel)
        {
            PureConfig connectionOptions = await GetConnectionOptions(viewModel);
            var isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;

            var progress = new Progress<IProgressDetails>();
            var source = new System.Threading.CancellationTokenSource();
            _progressModalController.ShowProgress(connectionOptions.Host, source, async (proc) =>
            {
                progress.ProgressChanged += (s, e) =>
                {
                    proc.Report(e.ProgressPercentage);
                };

                // Casts the session to IAssetTypeProvider. Only a non-null adaptor leads to state
                // entries, and Options is added only for a performance run, so a config-only run
                // stores just CollectionType and AssetAdaptor.
                var assetAdaptor = await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnectionAsync(connectionOptions, progress, source.Token);
                string collectionType = isPerformanceCollectionChecked ? "configAndPerformance" : "config";
                if (assetAdaptor != null)
                {
                    if (isPerformanceCollectionChecked)
                    {
                        var pureOptions = new PurePerformanceOptions()
                        {
                            PerformanceDuration = GetPerformanceDuration(viewModel.SelectedDuration)
                        };
                        _stateManager.Add("Options", pureOptions);
                    }
                    _stateManager.Add("CollectionType", collectionType);
                    _stateManager.Add("AssetAdaptor", assetAdaptor);
                }
            }, (e) =>
            {
                // Authentication failures get the Invalid Credentials title; any other exception
                // is reported as a connection error. Both carry the exception message and the
                // exception itself.
                if (e is PureAuthenticationException)
                {
                    _progressModalController.ReportError("Invalid Credentials", e.Message, e);
                }
                else
                {
                    _progressModalController.ReportError("Connection Error", e.Message, e);
                }

            }, () =>
            {
                // The completion callback hides the header Get Public Key button before advancing,
                // as Back and Cancel also do.
                _stateManager.Get<BaseCollectorLayout>("BaseLayout").UserFlowHeaderExtraButton.Visibility = Visibility.Collapsed;
                _controller.GoNext();
            });
        }

        /// <summary>
        /// Maps the view model to a PureConfig for the selected version; with the toggle off the
        /// version is always V1. IgnoreServerCertificateErrors is true only when SSL verification
        /// ended in the Invalid state. An unlisted version yields an empty PureConfig.
        /// </summary>
        private async Task<PureConfig> GetConnectionOptions(PureClusterSelectionViewModel viewModel)
        {
            CollectorVersionOptions selectedVersion = AppRunner.IsFeatureToggleEnabled(PureV2ToggleString) ? _stateManager.Get<CollectorVersionOptions>(SelectedVersionOption) : CollectorVersionOptions.V1;

            switch (selectedVersion)
            {
                case CollectorVersionOptions.V1:
                    return new PureConfig
                    {
                        Host = viewModel.AddressText.Value,
                        Password = viewModel.Password.Value,
                        Username = viewModel.UsernameText.Value,
                        IgnoreServerCertificateErrors = viewModel.SslVerificationState == SslVerificationState.Invalid,
                        ProviderType = ProviderType.V1
                    };
                case CollectorVersionOptions.V2:
                    // Keys are loaded only when the public key text is blank or a held private key
                    // has zero length, and only under the new-key toggle.
                    if (string.IsNullOrWhiteSpace(_publicKey) || _privateKey?.Length == 0)
                    {
                        if (AppRunner.IsFeatureToggleEnabled("04_2023_44558_Pure_NewKey"))
                        {
                            await LoadKeys();
                        }
                    }
                    return new PureConfig
                    {
                        Host = viewModel.AddressText.Value,
                        Username = viewModel.Issuer.Content,
                        KeyId = viewModel.KeyId.Content,
                        ClientId = viewModel.ClientId.Content,
                        IgnoreServerCertificateErrors = viewModel.SslVerificationState == SslVerificationState.Invalid,
                        ProviderType = ProviderType.V2,
                        PrivateKey = _privateKey
                    };
                case CollectorVersionOptions.V3:
                    // V3 sends the address and password but no username.
                    return new PureConfig
                    {
                        Host = viewModel.AddressText.Value,
                        Password = viewModel.Password.Value,
                        IgnoreServerCertificateErrors = viewModel.SslVerificationState == SslVerificationState.Invalid,
                        ProviderType = ProviderType.V3
                    };
                default:
                    return new PureConfig();
            }
        }

        /// <summary>
        /// Converts a dropdown duration to a text code by checking components in order. One hour
        /// has Hours 1 and three hours has Hours 3. Twenty-four hours is Days 1 with Hours 0, and
        /// seven days is Days 7. Any other value returns an empty string.
        /// </summary>
        private string GetPerformanceDuration(TimeSpan selectedDuration)
        {
            if (selectedDuration.Hours == 1)
                return "1h";

            if (selectedDuration.Hours == 3)
                return "3h";

            if (selectedDuration.Days == 1)
                return "24h";

            if (selectedDuration.Days == 7)
                return "7d";

            return string.Empty;
        }

        /// <summary>
        /// Shows the field set for the selected version and collapses the others. With the toggle
        /// off it behaves as V1, and an unlisted version leaves visibility untouched.
        /// </summary>
        public void ApplyVersionToViewModel()
        {
            CollectorVersionOptions selectedVersion = AppRunner.IsFeatureToggleEnabled(PureV2ToggleString) ? _stateManager.Get<CollectorVersionOptions>(SelectedVersionOption) : CollectorVersionOptions.V1;
            switch (selectedVersion)
            {
                case CollectorVersionOptions.V1:
                    // Purity 5.2.6
                    _viewModel.UsernameVisibility.Value = Visibility.Visible;
                    _viewModel.PasswordVisibility.Value = Visibility.Visible;
                    _viewModel.ApplicationIdVisibility.Value = Visibility.Collapsed;

                    _viewModel.Issuer.Visibility.Value = Visibility.Collapsed;
                    _viewModel.ClientId.Visibility.Value = Visibility.Collapsed;
                    _viewModel.KeyId.Visibility.Value = Visibility.Collapsed;
                    break;
                case CollectorVersionOptions.V2:
                    _viewModel.UsernameVisibility.Value = Visibility.Collapsed;
                    _viewModel.PasswordVisibility.Value = Visibility.Collapsed;
                    _viewModel.ApplicationIdVisibility.Value = Visibility.Collapsed;

                    _viewModel.Issuer.Visibility.Value = Visibility.Visible;
                    _viewModel.ClientId.Visibility.Value = Visibility.Visible;
                    _viewModel.KeyId.Visibility.Value = Visibility.Visible;
                    break;
                case CollectorVersionOptions.V3:
                    // V3 also overwrites the address with a fixed host, replacing whatever was
                    // typed.
                    _viewModel.AddressText.Value = "api.pure1.purestorage.com";
                    _viewModel.UsernameVisibility.Value = Visibility.Collapsed;
                    _viewModel.PasswordVisibility.Value = Visibility.Collapsed;
                    _viewModel.ApplicationIdVisibility.Value = Visibility.Visible;

                    _viewModel.Issuer.Visibility.Value = Visibility.Collapsed;
                    _viewModel.ClientId.Visibility.Value = Visibility.Collapsed;
                    _viewModel.KeyId.Visibility.Value = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Serves as the Next button's can-execute check. SSL verification that is in progress or
        /// in error blocks Next for every version.
        /// </summary>
        private bool CanDoNextButton()
        {
            if (_viewModel.SslVerificationState == SslVerificationState.InProgress)
            {
                return false;
            }
            if (_viewModel.SslVerificationState == SslVerificationState.Error)
            {
                return false;
            }

            // Unlike the other version lookups, this one also requires the key to exist in the
            // state manager and falls back to V1 when it does not.
            CollectorVersionOptions selectedVersion = AppRunner.IsFeatureToggleEnabled(PureV2ToggleString) && _stateManager.Contains<CollectorVersionOptions>(SelectedVersionOption) ? _stateManager.Get<CollectorVersionOptions>(SelectedVersionOption) : CollectorVersionOptions.V1;

            switch (selectedVersion)
            {
                case CollectorVersionOptions.V1:
                    // Example: under V1, an address and username with an empty password give
                    // false, because Password.Value.Length is 0.
                    return !string.IsNullOrEmpty(_viewModel.AddressText.Value) &&
                           !string.IsNullOrEmpty(_viewModel.UsernameText.Value) &&
                           _viewModel.Password.Value.Length > 0;
                case CollectorVersionOptions.V2:
                    // V2 checks only the address and the three text fields. The RSA keys are
                    // loaded later, on connect or on Get Public Key.
                    return !string.IsNullOrEmpty(_viewModel.AddressText.Value) &&
                           !string.IsNullOrEmpty(_viewModel.Issuer.Content) &&
                           !string.IsNullOrEmpty(_viewModel.ClientId.Content) &&
                           !string.IsNullOrEmpty(_viewModel.KeyId.Content);
                case CollectorVersionOptions.V3:
                    return !string.IsNullOrEmpty(_viewModel.AddressText.Value) &&
                           _viewModel.Password.Value.Length > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Makes sure a key pair is cached, then shows the public key in a read-only text box
        /// inside a modal.
        /// </summary>
        private async Task ShowPublicKey()
        {
            if (string.IsNullOrWhiteSpace(_publicKey) || _privateKey?.Length == 0)
            {
                await LoadKeys();
            }

            var controller = new PublicKeyModalController();
            var viewModel = new PublicKeyModalViewModel();
            viewModel.PublicKey = new TextBoxObject();
            viewModel.PublicKey.IsReadOnly.Value = true;
            viewModel.PublicKey.Content = _publicKey;
            controller.SetDataContext(viewModel);
            controller.ShowDialogModal();
        }

        /// <summary>
        /// Shows a wait cursor while reading the public key file, or an empty string if the file is
        /// missing, and the private key from the vault. If either half is blank or absent, a newly
        /// generated pair replaces both.
        /// </summary>
        private async Task LoadKeys()
        {
            WaitCursor.DisplayWaitCursor();
            var vault = new FilesystemSecretsVault(AppRunner.CollectorSession, null);
            _publicKey = File.Exists(_publicKeyPath) ? File.ReadAllText(_publicKeyPath) : "";
            _privateKey = await vault.GetSecret("Pure", "privateRsaKey");

            if (string.IsNullOrWhiteSpace(_publicKey) || _privateKey == null || _privateKey.Length == 0)
            {
                await GenerateKeys(vault);
            }
            WaitCursor.DisplayDefaultCursor();
        }

        /// <summary>
        /// Writes the public key file first, then the private key to the vault, and only then
        /// updates the cached fields. An existing public key file is overwritten.
        /// </summary>
        private async Task GenerateKeys(ISecretsVault vault)
        {
            RsaKeyPair pair = Encryption.GenerateRsaKeyPair();
            File.WriteAllText(_publicKeyPath, pair.PublicKey);
            await vault.SetSecret("Pure", "privateRsaKey", pair.PrivateKey);
            _publicKey = pair.PublicKey;
            _privateKey = pair.PrivateKey;
        }

        /// <summary>
        /// Disposes the view model when it is set; nothing else is released here.
        /// </summary>
        public void Dispose()
        {
            _viewModel?.Dispose();
        }
    }
}
