/*
 * Drives the Compellent (SC) connection page. GetViewModel builds the address, username and
 * password form. Next is enabled only when all three fields are filled. Next runs ConnectToTarget
 * inside a progress modal. There, the address is split into host and optional port, an asset
 * connection is opened through the collector session, and the arrays it reports become a
 * selectable list with the first entry preselected. The adapter and the list are stored in the
 * state manager. On completion the controller advances, and it is told whether more than one array
 * was found.
 */
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Compellent;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.Entities;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.Compellent.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Threading;

namespace SeltaRio.Services.Windows.Collectors.Compellent
{
    public sealed class CompellentConnectionService : ServiceBase<CompellentConnectionController,
        ClusterSelectionViewModel>
    {
        private readonly CompellentConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;
        private const string ScArraySelectionFeatureToggleId = "12-14_2020_LO-26003_SC_ARRAY_SELECTION";

        public CompellentConnectionService(CompellentConnectionController controller, IStateManager stateManager) : base(
            controller)
        {
            // The base constructor has already received controller by the time these checks run;
            // the checks throw ArgumentNullException naming the offending parameter.
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // The view model is built once here and kept in the base class field, so the commands
            // it holds stay bound to this service instance.
            _viewModel = GetViewModel();
            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            var viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = string.Format(DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.INFO_CONNECT_TO_COMPELLENT), SingeltonBase<CollectionTypeHelper>.Instance.GetSupportSite(CollectionType.Compellent)),
                AddressLabel = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.EMC_SC_ADDRESS),
                UsernameLabel = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.EMC_SC_CLUSTER_USERNAME_PLACEHOLDER),
                CancelButtonText = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.CANCEL),
                NextButtonText = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.NEXT),
                Password = new SecureStringField()
                {
                    Label = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.EMC_SC_CLUSTER_PASSWORD_PLACEHOLDER),
                    Value = new SecureString(),
                }
            };

            viewModel.CancelButtonAction = new RelayCommand(
                o =>
                {
                    AppRunner.ResetCollectorProcess();
                });
            // Next is enabled only when the address, the username and the password are all
            // non-empty; for example, an empty password gives Length 0 and leaves Next disabled.
            Predicate<object> canNext =
                x => !string.IsNullOrEmpty(viewModel.AddressText) &&
                     !string.IsNullOrEmpty(viewModel.UsernameText) &&
                     viewModel.Password.Value.Length > 0;
            // The command passes in this same view model, so ConnectToTarget reads the values the
            // user typed into it.
            Action<object> goNext = x => ConnectToTarget(viewModel);
            viewModel.NextButtonAction = new RelayCommand(canNext, goNext);
            return viewModel;
        }

        /// <summary>
        /// The dropdown ends up with five entries in order: 10 minutes, then 4, 8, 12 and 24 hours.
        /// The variable appendDays holds the hour format string.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            var appendDays = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.TIMECONTROL_HOUR);
            var options = new List<KeyValuePair<TimeSpan, string>>();

            AddMinuteDurationToDropdown(options, appendDays);

            viewModel.DurationOptions = new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            // The 24-hour entry is selected by default; it is always present, so FirstOrDefault
            // never falls back to a zero TimeSpan.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == 24).Key;
        }

        /// <summary>
        /// Both labels come from localized format strings with one placeholder; for example hour 8
        /// gives TimeSpan 08:00:00 and string.Format(hourToken, 8).
        /// </summary>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            var min = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.TIMECONTROL_MIN);
            options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(0,10,0), string.Format(min, 10)));
            var hoursToAdd = new List<int>
            {
                4,
                8,
                12,
                24
            };
            foreach (var hour in hoursToAdd)
            {
                var timeSpan = new TimeSpan(hour, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(timeSpan, string.Format(hourToken, hour)));
            }
        }
        /// <summary>
        /// All work runs inside the progress modal's async delegate. Errors are passed to
        /// ReportError, and the completion callback advances the wizard.
        /// </summary>
        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            var progress = new Progress<double>();
            var cancellationTokenSource = new CancellationTokenSource();

            var hostOrDomain = string.Format(DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.HOST_OR_DOMAIN_NAME), viewModel.AddressText);
            var establishConnectionMessage = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.PROGRESS_ESTABLISH_CONNECTION);
            // The async delegate writes this local and the completion callback reads it, so it
            // carries the array count between them.
            long arrayCount = 0;
            // Only the part before any colon is shown as the modal's target; for example
            // "array01:3033" is displayed as "array01".
            _progressModalController.ShowProgress(viewModel.AddressText.Split(':')[0],
                cancellationTokenSource,
                async proc =>
                {
                    // Connection options are built inside the delegate, so a malformed port fails
                    // during the connection attempt rather than when Next is clicked.
                    var connectionOptions = GetConnectionOptions(viewModel);

                    // Connection progress is forwarded to the modal's own progress reporter.
                    progress.ProgressChanged += (s, e) =>
                    {
                        proc.Report(e);
                    };

                    var adapter = await AppRunner.CollectorSession.MakeAssetConnection(
                        CollectionType.Compellent.ToString(), Newtonsoft.Json.Linq.JObject.FromObject(connectionOptions), progress, cancellationTokenSource.Token);

                    var ScInformation = adapter.Information.ToObject<CompellentInformation>();
                    // A connection that reports no arrays is turned into an exception, so the
                    // error callback reports it and nothing is stored in the state manager.
                    if (!ScInformation.Arrays.Any())
                    {
                        throw new ArgumentOutOfRangeException(null, "No SC arrays are connected to this DSM.");
                    }

                    var arraySelectionInformation = new List<ArraySelectionInformation>();
                    MapScInfo(ScInformation, arraySelectionInformation);
                    // At least one array exists at this point, so FirstOrDefault is never null and
                    // the first array starts selected.
                    arraySelectionInformation.FirstOrDefault().IsSelected = true;
                    // Later steps read these state entries: the collection kind "scConfig", the
                    // live adapter and the array list.
                    _stateManager.Add("CollectionType", "scConfig");
                    _stateManager.Add("AssetAdaptor", adapter);
                    _stateManager.Add("AssetArrays", arraySelectionInformation);
                    arrayCount = arraySelectionInformation.Count;
                },
                e =>
                {
                    _progressModalController.ReportError("Error", e.Message, e);
                },
                () =>
                {
                    // More than one array tells the controller there is a choice to make; for
                    // example 3 arrays passes true and 1 array passes false.
                    _controller.GoNext(arrayCount > 1);
                });
        }


        /// <summary>
        /// Each reported array is copied into a selection entry with its name and SC serial number,
        /// keeping the order of the connection's array list.
        /// </summary>
        private static void MapScInfo(CompellentInformation ScInformation,
            List<ArraySelectionInformation> arraySelectionInformation)
        {
            foreach (var array in ScInformation.Arrays)
            {
                var info = new ArraySelectionInformation()
                {
                    Name = array.Name,
                    ScSerialNumber = array.ScSerialNumber,
                };
                arraySelectionInformation.Add(info);
            }
        }

        private CompellentConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            var connectionOptions = new CompellentConfig
            {
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
                Host = viewModel.AddressText.Contains(":")
                    ? viewModel.AddressText.Split(':')[0]
                    : viewModel.AddressText
            };

            // ushort.Parse throws when the text after the colon is not a number or is above 65535.
            connectionOptions.Port = viewModel.AddressText.Contains(":")
                ? ushort.Parse(viewModel.AddressText.Split(':')[1])
                : connectionOptions.Port;
            return connectionOptions;
        }

        /// <summary>
        /// NetworkCredential converts the SecureString to a plain string through its Password
        /// property; the username is not needed for that, so an empty one is passed.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            const string usernameIsntUsed = "";
            var credential = new System.Net.NetworkCredential(usernameIsntUsed, str);
            return credential.Password;
        }
    }
}
