/*
 * Connection step of the 3PAR flow. The array is reached over SSH by the 3PAR asset type: address
 * (host or host:port), user and password, and either configuration only or configuration with
 * performance for a number of days. Next connects through the collector session inside the progress
 * window and leaves the adaptor, the gather type and its options in the wizard state for the shared
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.ThreePar;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.ThreePar.Config;
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json.Linq;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.ThreePar
{
    public sealed class ThreeParConnectionService : ServiceBase<ThreeParConnectionController, ClusterSelectionViewModel>
    {
        private readonly ThreeParConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        public ThreeParConnectionService(ThreeParConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            _viewModel = SetModel();
            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel() => _viewModel;

        private ClusterSelectionViewModel SetModel()
        {
            var viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(StringIndex.ThreePar_ParagraphOne),
                ParagraphTwo = Strings.GetString(StringIndex.ThreePar_PerformanceCollection_Message),
                ConfigAndPerformanceLabel = Strings.GetString(StringIndex.ThreePar_ConfigAndPerformanceLabel),
                ConfigOnlyLabel = Strings.GetString(StringIndex.ThreePar_ConfigOnlyLabel),
                DurationLabel = Strings.GetString(StringIndex.ThreePar_PerformanceDurationLabel),
                AddressLabel = Strings.GetString(StringIndex.AddressLabel),
                UsernameLabel = Strings.GetString(StringIndex.Username),
                CancelButtonText = Strings.GetString(StringIndex.Cancel_Button_Label),
                NextButtonText = Strings.GetString(StringIndex.Next_Button_Label),
                IsPerformanceOptionAvailable = true,
                Password = new Models.Classes.SecureStringField
                {
                    Label = Strings.GetString(StringIndex.Password),
                    Value = new SecureString()
                },
            };

            viewModel.CancelButtonAction = new RelayCommand(o =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true);
            });

            viewModel.NextButtonAction = new RelayCommand(
            x => !string.IsNullOrEmpty(viewModel.AddressText) &&
                  !string.IsNullOrEmpty(viewModel.UsernameText) &&
                  viewModel.Password.Value.Length > 0,
            x =>
            {
                ConnectToTarget(viewModel);
            });

            return viewModel;
        }

        /// <summary>
        /// The array keeps performance samples by the day: 3 to 7 days, 3 by default.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            var days = Strings.GetString(StringIndex.DurationDayLabel);
            var durationOptions = new List<KeyValuePair<TimeSpan, string>>();
            for (int day = 3; day <= 7; day++)
            {
                durationOptions.Add(new KeyValuePair<TimeSpan, string>(TimeSpan.FromDays(day), string.Format(days, day)));
            }

            viewModel.DurationOptions = new ObservableCollection<KeyValuePair<TimeSpan, string>>(durationOptions);
            viewModel.SelectedDuration = durationOptions.First().Key;
        }

        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            ThreeParConfig connectionOptions;
            try
            {
                connectionOptions = GetConnectionOptions(viewModel);
            }
            catch (FormatException e)
            {
                _progressModalController.ReportError("Error", e.Message, e);
                return;
            }
            bool isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;
            var progress = new Progress<double>();
            CancellationTokenSource cts = new();

            _progressModalController.ShowProgress(
                connectionOptions.Host,
                cts,
                async (proc) =>
            {
                progress.ProgressChanged += ((s, e) =>
                {
                    proc.Report(e);
                });

                var adaptor = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.ThreePar.ToString(), JObject.FromObject(connectionOptions), progress, cts.Token);

                if (adaptor != null)
                {
                    var targets = new TargetsInformation()
                    {
                        StatusHeader = Strings.GetString(StringIndex.Success_Lowercase),
                        TargetHeader = Strings.GetString(StringIndex.ScanType_ThreePar),
                        Targets = new List<TargetViewModel>() { new TargetViewModel(connectionOptions.Host) },
                    };

                    _stateManager.Add("Targets", targets);
                    _stateManager.Add("AssetAdaptor", adaptor);

                    if (isPerformanceCollectionChecked)
                    {
                        _stateManager.Add("CollectionDurationSeconds", viewModel.SelectedDuration.TotalSeconds);
                        _stateManager.Add("Options", new ThreeParPerformanceOptions
                        {
                            PerformanceDurationDays = Convert.ToUInt32(viewModel.SelectedDuration.TotalDays)
                        });
                    }

                    _stateManager.Add("CollectionType", isPerformanceCollectionChecked ? ThreeParGatherType.Performance : ThreeParGatherType.Config);
                }
            }, (e) =>
            {
                _progressModalController.ReportError("Error", e.Message, e);
            }, () =>
            {
                _controller.GoNext();
            });
        }

        /// <summary>
        /// "host:port" gives the SSH port; without it the asset type uses 22.
        /// </summary>
        private ThreeParConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            string[] address = viewModel.AddressText.Split(':');
            ushort port = 0;
            if (address.Length == 2)
            {
                if (!ushort.TryParse(address[1], out port))
                {
                    throw new FormatException($"Invalid port number: {address[1]}");
                }
            }

            return new ThreeParConfig
            {
                Host = address[0],
                Port = port,
                User = viewModel.UsernameText,
                Password = new NetworkCredential(string.Empty, viewModel.Password.Value).Password,
            };
        }
    }
}
