/*
 * Builds and drives the address-and-credentials step of a storage collector wizard. GetViewModel
 * picks a per-vendor builder from the collection type and then attaches the shared Cancel and Next
 * commands. SetDurationOptions fills the performance-duration dropdown from the current collection
 * type and output option. Next calls ConnectToTarget, which registers the controller and target
 * with the connection singletons and then moves the chosen duration and performance settings into
 * AppRunner.Settings. Every later read goes through the _viewModel field that GetViewModel
 * assigns, so GetViewModel must run before the other public methods.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeltaRio.Services.Windows.Collectors.Storage.NetApp
{
    /// <summary>
    /// Keeps one ClusterSelectionViewModel in the inherited _viewModel field. The Next command,
    /// GetTarget, GetCredentialsResponseModel and ConnectToTarget all read from that field.
    /// </summary>
    public class ClusterSelectionService : CredentialsServiceBase<ClusterSelectionController, ClusterSelectionViewModel>
    {
        public ClusterSelectionService(ClusterSelectionController controller) : base(controller) { }


        /// <summary>
        /// Stores the built view model in _viewModel and returns that same instance. It stamps the
        /// requested collection type on it and wires the Cancel and Next commands. Any command a
        /// builder attached earlier is replaced here.
        /// </summary>
        public ClusterSelectionViewModel GetViewModel(CollectionType collectionType)
        {
            switch (collectionType)
            {
                // SqlServer reuses the NetApp layout, so both types show the same paragraphs,
                // labels and support link.
                case CollectionType.NetApp:
                case CollectionType.SqlServer:
                    {
                        _viewModel = GetNetAppViewModel();
                        break;
                    }
                case CollectionType.Isilon:
                    {
                        _viewModel = GetIsilonViewModel();
                        break;
                    }
                case CollectionType.Unity:
                    {
                        _viewModel = GetUnityViewModel();
                        break;
                    }
                case CollectionType.ThreePAR:
                    {
                        _viewModel = GetThreePARViewModel();
                        break;
                    }
                case CollectionType.Pure:
                    {
                        _viewModel = GetPureViewModel();
                        break;
                    }

                case CollectionType.IBMStorwize:
                    {
                        _viewModel = GetIBMViewModel();
                        break;
                    }
                // No builder runs for these types or for any unlisted value, so the code after the
                // switch works on whatever _viewModel already holds.
                case CollectionType.TSM:
                case CollectionType.Veeam:
                case CollectionType.VMAX_3:
                case CollectionType.Hitachi:
                case CollectionType.VMAXPowerMax:
                    break;
                default:
                    break;
            }

            _viewModel.CollectionType = collectionType;
            // This uses the requested type rather than the builder's type. It only controls
            // whether the performance option is offered, while WithPerformanceCollection stays as
            // the builder set it.
            _viewModel.IsPerformanceOptionAvailable = IsPerformanceAvailable(collectionType);

            Action<object> cancel = new Action<object>((x) =>
            {
                // The two true arguments are passed the same way by every cancel command in this
                // class, so all vendors reset the collector process in one way.
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });
            _viewModel.CancelButtonAction = new RelayCommand(cancel);
            // Next is enabled only when the address and username are non-empty and the password
            // holds at least one character. Whitespace-only text counts as filled, because only
            // IsNullOrEmpty is checked.
            Predicate<object> predicate = new Predicate<object>(t => !string.IsNullOrEmpty(_viewModel.AddressText) && !string.IsNullOrEmpty(_viewModel.UsernameText) && _viewModel.Password.Value.Length > 0);
            Action<object> action = new Action<object>((x) =>
            {
                // The address is read at click time, so the connection uses whatever the user has
                // typed by then.
                ConnectToTarget(_viewModel.AddressText);
            });
            _viewModel.NextButtonAction = new RelayCommand(predicate, action);

            return _viewModel;
        }

        /// <summary>
        /// Returns the raw address text from the view model with no trimming or validation.
        /// </summary>
        public string GetTarget()
        {
            return _viewModel.AddressText;
        }

        /// <summary>
        /// Builds the credentials from the live view model fields. It reflects what the user has
        /// entered at the moment it is called.
        /// </summary>
        public override CredentialsResponseModel GetCredentialsResponseModel()
        {
            return new CredentialsResponseModel()
            {
                UserName = _viewModel.UsernameText,
                Password = _viewModel.Password.Value
            };
        }


        /// <summary>
        /// The IBM layout uses its own step one and step two texts but shares the NetApp step-three
        /// template, formatted with an IBM support link. Performance collection starts checked,
        /// with both the config-only and performance labels present.
        /// </summary>
        private ClusterSelectionViewModel GetIBMViewModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.IBMSetpOne),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.IBMSetpTwo),
                ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.NetAppSetpThree), "https://support.vendor.example/hc/en-us/sections/360010997314"),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.PerformanceRepresentation),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.ConfigOnlyRepresentation),
                AddressLabel = Strings.GetString(Strings.StringIndex.AddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                DurationLabel = Strings.GetString(Strings.StringIndex.StorageDurationLabel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                WithPerformanceCollection = true
            };
            // The password starts as an empty SecureString. The Next predicate keeps the button
            // disabled until the UI adds characters to it.
            viewModel.Password = new SecureStringField()
            {
                Label = Strings.GetString(Strings.StringIndex.Password),
                Value = new System.Security.SecureString()
            };
            Action<object> cancel = new Action<object>((x) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });
            // This command is overwritten by GetViewModel, so it only matters if the builder
            // result is used directly.
            viewModel.CancelButtonAction = new RelayCommand(cancel);
            return viewModel;
        }
        /// <summary>
        /// The Isilon layout puts the Isilon step text in ParagraphOne and sets no ConfigOnlyLabel.
        /// Its performance label is the Isilon-specific string. WithPerformanceCollection takes its
        /// value from IsPerformanceAvailable, which is true for Isilon.
        /// </summary>
        private ClusterSelectionViewModel GetIsilonViewModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel()
            {
                AddressLabel = Strings.GetString(Strings.StringIndex.AddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                ParagraphOne = Strings.GetString(Strings.StringIndex.IsilonSetpTwo),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.NetAppSetpTwo),
                ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.NetAppSetpThree), "https://support.vendor.example/hc/en-us/sections/360012123253"),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.PerformanceRepresentationIsilon),
                DurationLabel = Strings.GetString(Strings.StringIndex.StorageDurationLabel),
                WithPerformanceCollection = IsPerformanceAvailable(CollectionType.Isilon),
                Password = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new System.Security.SecureString()
                }
            };
            // IsLimitedPreview returns true for Isilon, so this warning is always set for Isilon
            // views.
            if (IsLimitedPreview(CollectionType.Isilon))
            {
                viewModel.NetAppLimitedPreviewMessage = Strings.GetString(Strings.StringIndex.ValidationCollectionWarning);
            }
            Action<object> cancel = new Action<object>((x) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });
            viewModel.CancelButtonAction = new RelayCommand(cancel);
            return viewModel;
        }
        /// <summary>
        /// The NetApp layout, also used for SqlServer, has three instruction paragraphs and both
        /// performance labels. Performance collection starts checked.
        /// </summary>
        private ClusterSelectionViewModel GetNetAppViewModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.NetAppSetpOne),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.NetAppSetpTwo),
                ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.NetAppSetpThree), "https://support.vendor.example/hc/en-us/sections/360012123293"),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.PerformanceRepresentation),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.ConfigOnlyRepresentation),
                AddressLabel = Strings.GetString(Strings.StringIndex.AddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                DurationLabel = Strings.GetString(Strings.StringIndex.StorageDurationLabel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                WithPerformanceCollection = true
            };
            viewModel.Password = new SecureStringField()
            {
                Label = Strings.GetString(Strings.StringIndex.Password),
                Value = new System.Security.SecureString()
            };
            Action<object> cancel = new Action<object>((x) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });
            viewModel.CancelButtonAction = new RelayCommand(cancel);
            return viewModel;
        }

        /// <summary>
        /// The Unity layout shows only a fixed English instruction line plus the address, username
        /// and password fields. It has no duration or performance labels.
        /// </summary>
        private ClusterSelectionViewModel GetUnityViewModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = "Add an array by entering the DNS name or Ip address and authentication",
                AddressLabel = Strings.GetString(Strings.StringIndex.AddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
            };
            viewModel.Password = new SecureStringField()
            {
                Label = Strings.GetString(Strings.StringIndex.Password),
                Value = new System.Security.SecureString()
            };
            // Performance is turned off for Unity, and IsPerformanceAvailable also returns false
            // for Unity. This means no performance option is offered.
            viewModel.WithPerformanceCollection = false;
            Action<object> cancel = new Action<object>((x) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });
            viewModel.CancelButtonAction = new RelayCommand(cancel);
            return viewModel;
        }

        /// <summary>
        /// The ThreePAR layout has a single instruction paragraph. Its performance checkbox starts
        /// as IsPerformanceAvailable(ThreePAR), which is true.
        /// </summary>
        private ClusterSelectionViewModel GetThreePARViewModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.ThreepARSetpOne),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.PerformanceRepresentation),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.ConfigOnlyRepresentation),
                AddressLabel = Strings.GetString(Strings.StringIndex.AddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                DurationLabel = Strings.GetString(Strings.StringIndex.StorageDurationLabel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                WithPerformanceCollection = IsPerformanceAvailable(CollectionType.ThreePAR)
            };
            viewModel.Password =
            new SecureStringField()
            {
                Label = Strings.GetString(Strings.StringIndex.Password),
                Value = new System.Security.SecureString()
            };
            Action<object> cancel = new Action<object>((x) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });
            viewModel.CancelButtonAction = new RelayCommand(cancel);
            return viewModel;
        }
        /// <summary>
        /// The Pure layout has three paragraphs, and the second and third are formatted with
        /// Pure-specific support links. It uses the Isilon performance label and takes its initial
        /// checkbox state from the ThreePAR entry of IsPerformanceAvailable, which also returns
        /// true.
        /// </summary>
        private ClusterSelectionViewModel GetPureViewModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.PureSetpOne),
                ParagraphTwo = string.Format(Strings.GetString(Strings.StringIndex.SecondStepForPure), "https://support.vendor.example/hc/en-us/articles/360057923734-Pure-V2-API-Information"),
                ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.PureSetpThree), "https://support.vendor.example/hc/en-us/sections/360010997354"),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.PerformanceRepresentationIsilon),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.ConfigOnlyRepresentation),
                AddressLabel = Strings.GetString(Strings.StringIndex.AddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                DurationLabel = Strings.GetString(Strings.StringIndex.StorageDurationLabel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                WithPerformanceCollection = IsPerformanceAvailable(CollectionType.ThreePAR),
                Password = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new System.Security.SecureString()
                }
            };
            // This check is always true for Pure, so the validation warning is always shown.
            if (IsLimitedPreview(CollectionType.Pure))
            {
                viewModel.NetAppLimitedPreviewMessage = Strings.GetString(Strings.StringIndex.ValidationCollectionWarning);
            }
            Action<object> cancel = new Action<object>((x) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });
            viewModel.CancelButtonAction = new RelayCommand(cancel);
            return viewModel;
        }
        /// <summary>
        /// Rebuilds the duration choices and the default selection. It branches on
        /// AppRunner.Settings.CurrentCollectionType, not on the view model's CollectionType, so the
        /// two must agree for the list to match the vendor. It does nothing when viewModel is null.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            if (viewModel is null)
                return;

            List<KeyValuePair<TimeSpan, string>> options = new List<KeyValuePair<TimeSpan, string>>();
            string hourToken = Strings.GetString(Strings.StringIndex.DurationHourLabel);

            int selectedMinutes;

            // NetApp and IBM get 10 minutes, 4, 8, 12 and 24 hours, then two and three days. Their
            // default is 72 hours, which is 4320 minutes and matches the three-day entry.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.NetApp || AppRunner.Settings.CurrentCollectionType == CollectionType.IBMStorwize)
            {
                AddMinuteDurationToDropdown(options, hourToken);
                var days = Strings.GetString(Strings.StringIndex.DurationDayLabel);
                // Two days are built as 48 hours, so the entry's TotalMinutes (2880) can be
                // matched later.
                TimeSpan twoDays = new TimeSpan(2 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(twoDays, string.Format(days, 2)));
                TimeSpan threeDays = new TimeSpan(3 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(threeDays, string.Format(days, 3)));
                selectedMinutes = getSelectedMinutes(72, viewModel);
            }
            else if (AppRunner.Settings.CurrentCollectionType == CollectionType.ThreePAR)
            {
                // ThreePAR offers only whole days from three to seven. Any default below 72 hours
                // cannot match an entry here.
                var days = Strings.GetString(Strings.StringIndex.DurationDayLabel);
                TimeSpan threeDays = new TimeSpan(3 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(threeDays, string.Format(days, 3)));
                TimeSpan fourDays = new TimeSpan(4 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(fourDays, string.Format(days, 4)));
                TimeSpan fiveDays = new TimeSpan(5 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(fiveDays, string.Format(days, 5)));
                TimeSpan sixDays = new TimeSpan(6 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(sixDays, string.Format(days, 6)));
                TimeSpan sevenDays = new TimeSpan(7 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(sevenDays, string.Format(days, 7)));
                selectedMinutes = getSelectedMinutes(72, viewModel);

            }
            else if (AppRunner.Settings.CurrentCollectionType == CollectionType.Pure)
            {
                // Pure offers 1, 3 and 24 hours plus one week. These are the four spans
                // GetPerfDurationFlag turns into a Pure flag.
                AddMinuteDurationToDropdownForPure(options, hourToken);
                var days = Strings.GetString(Strings.StringIndex.DurationDayLabel);
                TimeSpan oneWeek = new TimeSpan(7 * 24, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(oneWeek, string.Format(days, 7)));
                // The one-hour default gives 60 minutes, which selects the one-hour entry unless
                // an earlier choice overrides it.
                selectedMinutes = getSelectedMinutes(1, viewModel);
            }
            else
            {
                // The remaining types get the minute and hour list with a 24-hour default (1440
                // minutes).
                AddMinuteDurationToDropdown(options, hourToken);
                selectedMinutes = getSelectedMinutes(24, viewModel);
            }

            //Only allow duration options above 24 hours if the option is upload now. Pure keeps
            //its own list, which holds only the spans GetPerfDurationFlag maps to a flag.
            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow
                && AppRunner.Settings.CurrentCollectionType != CollectionType.Pure)
            {
                var days = Strings.GetString(Strings.StringIndex.DurationDayLabel);
                // Days two to seven are appended after the existing entries. For NetApp this adds
                // four to seven days. For ThreePAR only the two-day entry is new, and it lands
                // after the seven-day entry.
                for (int i = 2; i <= 7; i++)
                {
                    TimeSpan timeSpan = new TimeSpan(i * 24, 0, 0);
                    // This skips spans already present, so no duration appears twice.
                    if (!options.Any(o => o.Key == timeSpan))
                        options.Add(new KeyValuePair<TimeSpan, string>(timeSpan, string.Format(days, i)));
                }
            }
            // A new ObservableCollection replaces the old one rather than being edited in place,
            // so the bound dropdown sees a complete fresh list.
            viewModel.DurationOptions = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            // If no entry has exactly selectedMinutes, FirstOrDefault yields a default pair and
            // the selection becomes TimeSpan.Zero. Example: ThreePAR without UploadNow and a
            // previous 8-hour choice gives 480 minutes, which matches nothing, so the result is
            // zero.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalMinutes == selectedMinutes).Key;
        }

        /// <summary>
        /// Appends the shared short durations in ascending order: 10 minutes first, then the hour
        /// steps. Each label is produced by formatting the localized template with the number.
        /// </summary>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            var minutes = Strings.GetString(Strings.StringIndex.DurationMinLabel);
            TimeSpan tenMinutes = new TimeSpan(0, 10, 0);   // Add 10 minutes to performance testing
            options.Add(new KeyValuePair<TimeSpan, string>(tenMinutes, string.Format(minutes, 10)));

            // Each value becomes a whole-hour TimeSpan, for example 12 becomes 12:00:00, or 720
            // minutes.
            int[] hourDurationUnits = { 4, 8, 12, 24 };
            foreach (var hours in hourDurationUnits)
            {
                var span = new TimeSpan(hours, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(span, string.Format(hourToken, hours)));
            }
        }

        /// <summary>
        /// Appends the Pure short durations of 1, 3 and 24 hours. The one-hour entry uses its own
        /// label string, and the others use the shared hour template.
        /// </summary>
        private static void AddMinuteDurationToDropdownForPure(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            var oneHour = Strings.GetString(Strings.StringIndex.DurationOneLabel);
            TimeSpan oneHourSpan = new TimeSpan(1, 0, 0);
            options.Add(new KeyValuePair<TimeSpan, string>(oneHourSpan, string.Format(oneHour, 1)));

            int[] hourDurationUnits = { 3, 24 };
            foreach (var hours in hourDurationUnits)
            {
                var span = new TimeSpan(hours, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(span, string.Format(hourToken, hours)));
            }
        }

        /// <summary>
        /// Runs when Next is clicked. Credentials and connection providers are registered before
        /// the target, and the connection is started only after the target is set. Performance
        /// settings are written last.
        /// </summary>
        private void ConnectToTarget(string address)
        {
            // The controller is registered as the credentials source. In this class,
            // GetCredentialsResponseModel answers from the live view model.
            SingeltonBase<CredentialsHelper>.Instance.SetCurrentConnection(_controller, false);

            SingeltonBase<ConnectionHelper>.Instance.SetCurrentConnection(new ServerConnectionProvider(_controller), false);

            SingeltonBase<ConnectionHelper>.Instance.SetCurrentTarget(address);

            // This starts the connection for the current asset type, which relies on the
            // credentials, provider and target registered just above.
            AppRunner.Settings.CurrentAssetType.StartConnection();
            // The duration is stored for every type, even when performance collection is off.
            AppRunner.Settings.Duration = _viewModel.SelectedDuration;

            // For ThreePAR the general performance setting is forced off. Performance is carried
            // instead by a flag built from the selected duration.
            if (_viewModel.CollectionType == CollectionType.ThreePAR)
            {
                AppRunner.Settings.WithPerformanceCollection = false;
                if (_viewModel.WithPerformanceCollection)
                {
                    AppRunner.SetPerfFlag(_viewModel.SelectedDuration);
                }
                else
                {
                    // When the checkbox is cleared, a zero duration is passed, so the flag is
                    // still set explicitly.
                    AppRunner.SetPerfFlag(TimeSpan.Zero);
                }
            }
            else if (_viewModel.CollectionType == CollectionType.Pure)
            {
                // For Pure the general setting is also forced off. A flag is set only when
                // performance is checked and the duration maps to one of the four Pure codes.
                AppRunner.Settings.WithPerformanceCollection = false;
                if (_viewModel.WithPerformanceCollection)
                {
                    GetPerfDurationFlag();
                }
            }
            else
            {
                // All other types copy the checkbox state straight into the settings.
                AppRunner.Settings.WithPerformanceCollection = _viewModel.WithPerformanceCollection;
            }
        }

        /// <summary>
        /// Returns true only for NetApp, Isilon, ThreePAR and Pure. Only the Isilon and Pure
        /// builders use it, to decide whether to show the validation warning.
        /// </summary>
        private bool IsLimitedPreview(CollectionType collectionType)
        {
            switch (collectionType)
            {
                case CollectionType.NetApp:
                case CollectionType.Isilon:
                case CollectionType.ThreePAR:
                case CollectionType.Pure:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true for NetApp, Isilon, ThreePAR, Pure and IBMStorwize. For every other type,
        /// including SqlServer and Unity, it returns false.
        /// </summary>
        private bool IsPerformanceAvailable(CollectionType collectionType)
        {
            switch (collectionType)
            {
                case CollectionType.NetApp:
                case CollectionType.Isilon:
                case CollectionType.ThreePAR:
                case CollectionType.Pure:
                case CollectionType.IBMStorwize:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the default selection in minutes. This is hours times 60, unless a non-zero
        /// duration is already selected and either the output is UploadNow or that duration is
        /// shorter than the default. Example with hours 72: no selection gives 4320, an 8-hour
        /// selection gives 480, and a 96-hour selection without UploadNow gives 4320.
        /// </summary>
        private int getSelectedMinutes(int hours, ClusterSelectionViewModel viewModel)
        {
            var performanceLimit = hours * 60;

            // Under UploadNow any earlier non-zero choice is kept, even a longer one, because the
            // day options up to seven are added in that mode.
            if (viewModel.SelectedDuration.TotalHours != 0
                && (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow
                || viewModel.SelectedDuration.TotalHours < hours))
            {
                performanceLimit = (int)viewModel.SelectedDuration.TotalMinutes;
            }

            return performanceLimit;
        }

        /// <summary>
        /// Translates the selected Pure duration into the flag code passed to SetPerfFlagPure.
        /// Durations outside the four listed cases set no flag.
        /// </summary>
        private void GetPerfDurationFlag()
        {
            // This checks the hour component rather than TotalHours. One hour gives Hours 1, and
            // three hours gives Hours 3.
            if (_viewModel.SelectedDuration.Hours == 1)
            {
                AppRunner.SetPerfFlagPure("1h");
            }
            else if (_viewModel.SelectedDuration.Hours == 3)
            {
                AppRunner.SetPerfFlagPure("3h");
            }
            else if (_viewModel.SelectedDuration.Days == 1)
            {
                // For 24 hours the hour component is 0 and the day component is 1, so this test
                // catches the one-day entry.
                AppRunner.SetPerfFlagPure("24h");
            }
            else if (_viewModel.SelectedDuration.Days == 7)
            {
                // The one-week entry is 7 days with 0 hours, so only this Days test matches it.
                AppRunner.SetPerfFlagPure("7d");
            }
        }

    }
}
