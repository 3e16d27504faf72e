/*
 * Drives the Pure array connection page: it builds a cached view model of labels, popups and Back,
 * Cancel and Next buttons, and binds the shared header extra button to a public-key dialog. The
 * version read from the state manager chooses which input fields are shown, what Next requires and
 * which kind of PureConfig is built. Next builds that config and opens a progress modal that
 * connects through the collector session. On success it stores the adaptor, collection type and
 * performance options in the state manager and moves on. For the JWT version, an RSA key pair is
 * kept in fields: the public half in a file and the private half in a secrets vault, generated
 * when either half is missing.
 */
using System.IO;
using System.Security;
using GartaTro.AssetType.Pure.Config;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.SecretsVault;
using ProviderType = GartaTro.AssetType.Pure.Config.ProviderType;

namespace SeltaRio.Services.Windows.Collectors.Pure;

using SeltaRio.Controllers.Windows.Collectors.Pure;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controllers.Modals.Pure;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Models.ViewModels.Modals.Pure;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Models;
using Strings = DotNetPLog.Strings;

/// <summary>
/// Pure Connection Service class.
/// </summary>
public sealed class PureConnectionService : ServiceBase<PureConnectionController, PureClusterSelectionViewModel>
{
    /// <summary>
    /// Manual address placed into the info popup, the three key popups and, when the new-key toggle
    /// is on, the third paragraph.
    /// </summary>
    private const string PureManualUrl = "https://support.collector.example/hc/en-us/articles/7120567000731";
    /// <summary>
    /// File that holds the PEM public key; LoadKeys reads it and GenerateKeys overwrites it.
    /// </summary>
    private readonly string _publicKeyPath;
    /// <summary>
    /// Cached private RSA key, filled by LoadKeys or GenerateKeys and passed into the JWT
    /// PureConfig.
    /// </summary>
    private SecureString _privateKey;
    /// <summary>
    /// Cached public key text, shown by ShowPublicKey and reloaded whenever it is blank.
    /// </summary>
    private string _publicKey;
    private readonly PureConnectionController _controller;
    private readonly IStateManager _stateManager;
    /// <summary>
    /// One progress modal controller, reused by every connection attempt on this page.
    /// </summary>
    private readonly ProgressModalController _progressModalController;

    /// <summary>Initializes a new instance of the <see cref="PureConnectionService" /> class.</summary>
    /// <param name="controller">The controller.</param>
    public PureConnectionService(PureConnectionController controller, IStateManager stateManager) : base(controller)
    {
        Enforce.NotNull(controller, nameof(controller));
        Enforce.NotNull(stateManager, nameof(stateManager));

        // The state manager must be assigned before SetViewModel, which reads the base layout from
        // it.
        _controller = controller;
        _stateManager = stateManager;
        _viewModel = SetViewModel();
        _progressModalController = new ProgressModalController();

        // Resolves to the GartaTro folder under the current user's local application data.
        _publicKeyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GartaTro/Pure_PublicKey.pem");
    }

    /// <summary>Gets the view model.</summary>
    /// <returns>The view model.</returns>
    public override PureClusterSelectionViewModel GetViewModel()
    {
        return _viewModel;
    }

    /// <summary>Sets the view model.</summary>
    /// <returns>The View Model.</returns>
    private PureClusterSelectionViewModel SetViewModel()
    {
        // The new-key toggle is read once here, so the popup texts and paragraphs stay fixed for
        // the life of the cached view model.
        var newKeyToggle = AppRunner.IsFeatureToggleEnabled("04_2023_44558_Pure_NewKey");
        var baseLayout = _stateManager.Get<BaseCollectorLayout>("BaseLayout");
        Button layoutButton = baseLayout.UserFlowHeaderExtraButton;
        // Returns the cached model, but the header button lookup above has already run.
        if (_viewModel != null)
        {
            return _viewModel;
        }

        var viewModel = new PureClusterSelectionViewModel
        {
            AddressLabel = Strings.GetString(Strings.StringIndex.AddressDtnsOrIp),
            ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.ConfigAndPerformance),
            ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.ConfigOnly),
            DurationLabel = Strings.GetString(Strings.StringIndex.Duration),
            UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
            IsPerformanceOptionAvailable = true,
            NetAppLimitedPreviewMessage = Strings.GetString(Strings.StringIndex.NetappLimitedPreview),
            Password = new SecureStringField { Label = Strings.GetString(Strings.StringIndex.Password), Value = new SecureString() },
            ApplicationIdLabel = "Application ID",
            ApplicationIdVisibility = new NotifyObject<Visibility>(),
            PasswordVisibility = new NotifyObject<Visibility>(),
            UsernameVisibility = new NotifyObject<Visibility>(),
            DomainText = new NotifyObject<string>(),
            UsernameText = new NotifyObject<string>(),
            AddressText = new NotifyObject<string>(),
            InfoPopupText = string.Format(Strings.GetString(Strings.StringIndex.PureLabelDescription), PureManualUrl),
            IssuerPopupText = !newKeyToggle? string.Empty : $"If you don’t know where to find Issuer, Client ID, Key ID please <a href='{PureManualUrl}'>check our manual</a>.",
            ClientIdPopupText = !newKeyToggle? string.Empty : $"If you don’t know where to find Issuer, Client ID, Key ID please <a href='{PureManualUrl}'>check our manual</a>.",
            KeyIdPopupText = !newKeyToggle ? string.Empty : $"If you don’t know where to find Issuer, Client ID, Key ID please <a href='{PureManualUrl}'>check our manual</a>."
        };

        // With the toggle on, ParagraphTwo is never assigned; with it off, ParagraphThree points
        // to the support site for the Pure collection type.
        if (newKeyToggle)
        {
            viewModel.ParagraphOne = "Enter the DNS name or IP address of the array you want to scan (You may only scan one array at a time).";
            viewModel.ParagraphThree = $"If you don’t know where to find Issuer, Client ID, Key ID please <a href='{PureManualUrl}'>check our manual</a>.";
        }
        else
        {
            viewModel.ParagraphOne = Strings.GetString(Strings.StringIndex.PureEnterArray);
            viewModel.ParagraphTwo = new NotifyObject<string> { Value = Strings.GetString(Strings.StringIndex.PureOnlyOneArray) };
            viewModel.ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.PureFollowDocumentation), CollectionTypeHelper.Instance.GetSupportSite(CollectionType.Pure));
        }

        // Issuer, ClientId and KeyId are not set in the initializer, so these lines need the view
        // model to have created them already.
        viewModel.Issuer.Title = "Issuer";
        viewModel.ClientId.Title = "Client ID";
        viewModel.KeyId.Title = "Key ID";

        var backButton = new ButtonObject();
        backButton.Text = Strings.GetString(Strings.StringIndex.Back);
        backButton.SetCommand(x =>
        {
            // The header button is shared by the base layout, so it is hidden before leaving this
            // page.
            layoutButton.Visibility = Visibility.Collapsed;
            _controller.GoBack();
        }, x => true);
        // Back is only visible when the V2 toggle is on, which is also when a version can be
        // chosen on an earlier page.
        backButton.Visibility.Value = AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2") ? Visibility.Visible : Visibility.Collapsed;
        backButton.IsDisabled.Value = false;
        viewModel.BackButton = backButton;

        var cancelButton = new ButtonObject();
        cancelButton.Text = Strings.GetString(Strings.StringIndex.Cancel);
        cancelButton.SetCommand(x =>
        {
            layoutButton.Visibility = Visibility.Collapsed;
            // Cancel resets the whole collector process instead of stepping back.
            AppRunner.ResetCollectorProcess();
        }, x => true);
        cancelButton.IsDisabled.Value = false;
        viewModel.CancelButton = cancelButton;

        var nextButton = new ButtonObject();
        nextButton.Text = Strings.GetString(Strings.StringIndex.Next);
        // Next can only run when CanDoNextButton reports that the fields needed by the selected
        // version are filled in.
        nextButton.SetCommand(
                              async x => await ConnectToTarget(viewModel),
                              x => CanDoNextButton());
        nextButton.IsDisabled.Value = false;
        viewModel.NextButton = nextButton;

        var publicKeyButton = new ButtonObject();
        publicKeyButton.Text = "Get Public Key";
        // A null can-execute delegate is passed, so the public key command has no enable rule of
        // its own.
        publicKeyButton.SetCommand(
                              async x => await ShowPublicKey(),
                              null);

        // Only the header button receives the public key command; publicKeyButton is never put on
        // the view model.
        layoutButton.Content = publicKeyButton.Text;
        layoutButton.Command = publicKeyButton.Command;

        return viewModel;
    }

    /// <summary> Sets the duration options. </summary>
    public void SetDurationOptions(PureClusterSelectionViewModel viewModel)
    {
        // The multi-hour string is used for the 1-hour entry, while this single-hour token labels
        // the 3-hour and 24-hour entries.
        var singleHourToken = Strings.GetString(Strings.StringIndex.OptionsSingleHour);
        var options = new List<KeyValuePair<TimeSpan, string>>();
        AddMinuteDurationToDropdown(options, singleHourToken);
        viewModel.DurationOptions = new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
        // Selects the 1-hour entry; if no entry were exactly one hour, FirstOrDefault would give
        // TimeSpan.Zero.
        viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == 1.0).Key;
    }

    /// <summary> Add all hour based options to dropdown. </summary>
    private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
    {
        const int hoursInDay = 24;
        // The list comes out in the order 1h, 3h, 24h, 7 days, and GetPerformanceDuration maps
        // each of these spans.
        var maximumHours = new[] { 3, hoursInDay };

        var singleHourString = Strings.GetString(Strings.StringIndex.OptionsMultiHour);
        options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(1, 0, 0), string.Format(singleHourString, 1)));
        foreach (var hour in maximumHours)
        {
            var hourTimeSpan = new TimeSpan(hour, 0, 0);
            options.Add(new KeyValuePair<TimeSpan, string>(hourTimeSpan, string.Format(hourToken, hour)));
        }

        var maxDaysString = Strings.GetString(Strings.StringIndex.OptionsSingleDay);
        // The 7-day span is built with the days constructor, so its Days is 7 and its Hours is 0.
        options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(7, 0, 0, 0), string.Format(maxDaysString, 7)));
    }

    /// <summary> Connect to target. </summary>
    private async Task ConnectToTarget(PureClusterSelectionViewModel viewModel)
    {
        // The config is built before the modal opens; for V2 this can load or generate RSA keys
        // first.
        var connectionOptions = await GetConnectionOptions(viewModel);
        // The checkbox value is captured now, so edits made while the modal is open do not change
        // the collection type.
        var isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;
        var progress = new Progress<IProgressDetails>();
        var cancelTokenSource = new CancellationTokenSource();
        _progressModalController.ShowProgress(connectionOptions.Host,
            cancelTokenSource,
            async proc =>
            {
                // Forwards each progress percentage from the collector session to the modal's
                // reporter.
                progress.ProgressChanged += (s, e) => { proc.Report(e.ProgressPercentage); };
                var assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(connectionOptions, progress, cancelTokenSource.Token);
                var collectionType = isPerformanceCollectionChecked ? "configAndPerformance" : "config";

                // A null adaptor stores nothing in the state manager.
                if (assetAdaptor != null)
                {
                    if (isPerformanceCollectionChecked)
                    {
                        var options = new PurePerformanceOptions
                        {
                            PerformanceDuration = GetPerformanceDuration(viewModel.SelectedDuration)
                        };
                        // Options are stored only for performance collection, for example the "3h"
                        // duration string.
                        _stateManager.Add("Options", options);
                    }

                    _stateManager.Add("CollectionType", collectionType);
                    _stateManager.Add("AssetAdaptor", assetAdaptor);
                }
                
            },
            e =>
            {
                // We don't want to go forward here, something bad happenned
                if (e is GartaTro.AssetType.Pure.Exception.PureAuthenticationException)
                {
                    // Authentication failures get their own error title; every other exception is
                    // reported as a connection error.
                    _progressModalController.ReportError("Invalid Credentials", e.Message, e);
                }
                else
                {
                    _progressModalController.ReportError("Connection Error", e.Message, e);
                }
            },
            () =>
            {
                // Final callback: hides the shared header button and advances the flow.
                var baseLayout = _stateManager.Get<BaseCollectorLayout>("BaseLayout");
                baseLayout.UserFlowHeaderExtraButton.Visibility = Visibility.Collapsed;
                _controller.GoNext();
            }
        );
    }

    /// <summary>Gets the connection options for the selected version.</summary>
    private async Task<PureConfig> GetConnectionOptions(PureClusterSelectionViewModel viewModel)
    {
        // Without the V2 toggle, the version is always V1 and the state manager is not read.
        var versionSelected = AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2")
            ? _stateManager.Get<CollectorVersionOptions>("VersionSelected")
            : CollectorVersionOptions.V1;
        
        if (versionSelected == CollectorVersionOptions.V1)
        {
            return new PureConfig
            {
                Host = viewModel.AddressText.Value,
                Password = viewModel.Password.Value,
                Username = viewModel.UsernameText.Value,
                IgnoreServerCertificateErrors = false,
                ProviderType = ProviderType.ApiKey,
            };
        }

        if (versionSelected == CollectorVersionOptions.V2)
        {
            // Keys are loaded here only when the new-key toggle is on; otherwise the cached
            // private key, possibly null, is sent as it is.
            if (string.IsNullOrWhiteSpace(_publicKey) || _privateKey?.Length == 0)
            {
                if (AppRunner.IsFeatureToggleEnabled("04_2023_44558_Pure_NewKey"))
                {
                    await LoadKeys();
                }
            }
            
            // For JWT, the Issuer field is sent as the Username.
            return new PureConfig
            {
                Host = viewModel.AddressText.Value,
                Username = viewModel.Issuer.Content,
                KeyId = viewModel.KeyId.Content,
                ClientId = viewModel.ClientId.Content,
                IgnoreServerCertificateErrors = false,
                ProviderType = ProviderType.Jwt,
                PrivateKey = _privateKey
            };
        }
        
        // V3 sends the Password field with the ApplicationId provider; the address is prefilled by
        // ApplyVersionToViewModel.
        if (versionSelected == CollectorVersionOptions.V3)
        {
            return new PureConfig
            {
                Host = viewModel.AddressText.Value,
                Password = viewModel.Password.Value,
                IgnoreServerCertificateErrors = false,
                ProviderType = ProviderType.ApplicationId,
            };
        }
        
        // Any other version gets an empty config.
        return new PureConfig();
    }

    /// <summary>
    /// Gets the Pure performance duration.
    /// </summary>
    /// <param name="selectedDuration">The selected collection duration.</param>
    private string GetPerformanceDuration(TimeSpan selectedDuration)
    {
        // Hours is the hours part of the span, not its total: 1h gives 1 and returns "1h", while
        // 24h gives 0 and falls through to Days.
        switch (selectedDuration.Hours)
        {
            // 1 hour was selected.
            case 1:
                return "1h";
            // 3 hours is selected.
            case 3:
                return "3h";
            default:
                break;
        }

        // 24h has Days 1 and returns "24h"; 7 days returns "7d"; any other span returns an empty
        // string.
        switch (selectedDuration.Days)
        {
            // 1 day (24 hours) is selected
            case 1:
                return "24h";
            // 7 days is selected
            case 7:
                return "7d";
            default:
                return string.Empty;
        }
    }


    /// <summary>
    /// Shows the field set for the selected version: V1 username and password, V2 issuer, client
    /// and key IDs, V3 application ID. A version outside these three leaves the visibilities
    /// unchanged.
    /// </summary>
    public void ApplyVersionToViewModel()
    {
        var versionSelected = AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2")
            ? _stateManager.Get<CollectorVersionOptions>("VersionSelected")
            : CollectorVersionOptions.V1;

        if (versionSelected == CollectorVersionOptions.V1)
        {
            _viewModel.UsernameVisibility.Value = Visibility.Visible;
            _viewModel.PasswordVisibility.Value = Visibility.Visible;
            _viewModel.ApplicationIdVisibility.Value = Visibility.Collapsed;
            _viewModel.Issuer.Visibility.Value = Visibility.Collapsed;
            _viewModel.ClientId.Visibility.Value = Visibility.Collapsed;
            _viewModel.KeyId.Visibility.Value = Visibility.Collapsed;
        }
        else if (versionSelected == CollectorVersionOptions.V2)
        {
            _viewModel.UsernameVisibility.Value = Visibility.Collapsed;
            _viewModel.PasswordVisibility.Value = Visibility.Collapsed;
            _viewModel.ApplicationIdVisibility.Value = Visibility.Collapsed;
            _viewModel.Issuer.Visibility.Value = Visibility.Visible;
            _viewModel.ClientId.Visibility.Value = Visibility.Visible;
            _viewModel.KeyId.Visibility.Value = Visibility.Visible;
        }
        else if (versionSelected == CollectorVersionOptions.V3)
        {
            // V3 also overwrites any address the user typed with a fixed host.
            _viewModel.AddressText.Value = "api.pure1.purestorage.com";
            _viewModel.UsernameVisibility.Value = Visibility.Collapsed;
            _viewModel.PasswordVisibility.Value = Visibility.Collapsed;
            _viewModel.ApplicationIdVisibility.Value = Visibility.Visible;
            _viewModel.Issuer.Visibility.Value = Visibility.Collapsed;
            _viewModel.ClientId.Visibility.Value = Visibility.Collapsed;
            _viewModel.KeyId.Visibility.Value = Visibility.Collapsed;
        }
    }

    private async Task ShowPublicKey()
    {
        // The keys are loaded on the first request, whatever the new-key toggle is, so the dialog
        // can always show a public key.
        if (string.IsNullOrWhiteSpace(_publicKey) || _privateKey?.Length == 0)
        {
            await LoadKeys();
        }

        // Builds a read-only text box holding the public key and shows it in a modal dialog.
        var controller = new PublicKeyModalController();

        var viewModel = new PublicKeyModalViewModel();
        viewModel.PublicKey = new TextBoxObject();
        viewModel.PublicKey.IsReadOnly.Value = true;
        viewModel.PublicKey.Content = _publicKey;

        controller.SetDataContext(viewModel);
        controller.ShowDialogModal();
    }

    private async Task LoadKeys()
    {
        WaitCursor.DisplayWaitCursor();
        // The secrets vault is built over the collector session each time keys are loaded.
        var vault = new FilesystemSecretsVault(AppRunner.CollectorSession, null);
        // A missing file becomes an empty string, which leads to key generation below.
        _publicKey = File.Exists(_publicKeyPath) ? File.ReadAllText(_publicKeyPath) : "";
        _privateKey = await vault.GetSecret("Pure", "privateRsaKey");

        // If either half is missing, both are regenerated, so the file and the vault keep a
        // matching pair.
        if (string.IsNullOrWhiteSpace(_publicKey) || _privateKey == null || _privateKey.Length == 0)
        {
            await GenerateKeys(vault);
        }
        WaitCursor.DisplayDefaultCursor();
    }

    private async Task GenerateKeys(ISecretsVault vault)
    {
        // The public key is written to the file before the private key is stored, and the fields
        // are set only after both writes.
        var keyPair = Encryption.GenerateRsaKeyPair();

        File.WriteAllText(_publicKeyPath, keyPair.PublicKey);
        await vault.SetSecret("Pure", "privateRsaKey", keyPair.PrivateKey);

        _publicKey = keyPair.PublicKey;
        _privateKey = keyPair.PrivateKey;
    }

    private bool CanDoNextButton()
    {
        // Unlike the other version lookups, this one checks that the key exists, so a missing
        // version falls back to V1 instead of failing the Get.
        var versionSelected = (AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2") && _stateManager.Contains<CollectorVersionOptions>("VersionSelected")
            ? _stateManager.Get<CollectorVersionOptions>("VersionSelected")
            : CollectorVersionOptions.V1);
        
        if (versionSelected == CollectorVersionOptions.V1)
        {
            return !string.IsNullOrEmpty(_viewModel.AddressText.Value)
                && !string.IsNullOrEmpty(_viewModel.UsernameText.Value)
                && _viewModel.Password.Value.Length > 0;
        }
        
        if (versionSelected == CollectorVersionOptions.V2)
        {
            // V2 does not check keys because GetConnectionOptions loads or generates them when
            // Next runs.
            return 
                !string.IsNullOrEmpty(_viewModel.AddressText.Value) &&
                !string.IsNullOrEmpty(_viewModel.Issuer.Content) &&
                !string.IsNullOrEmpty(_viewModel.ClientId.Content) &&
                !string.IsNullOrEmpty(_viewModel.KeyId.Content);
        }
        
        if (versionSelected == CollectorVersionOptions.V3)
        {
            return !string.IsNullOrEmpty(_viewModel.AddressText.Value)
                   && _viewModel.Password.Value.Length > 0;
        }
        
        // Any other version keeps Next disabled.
        return false;
    }
}
