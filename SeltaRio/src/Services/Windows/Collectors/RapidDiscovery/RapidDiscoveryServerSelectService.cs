/*
 * Drives the device list screen of the discovery tool. It builds the screen's view model, wires
 * every button to a handler, and runs imports, network and directory scans, removals, credentialed
 * scans, exports and the spreadsheet report on background tasks. All device data lives in one
 * RapidDiscoveryOrchestrator: handlers change it and then call AddServers, which reloads the
 * displayed rows from it through the shared CurrentFilter. Discovery results pass through
 * GetApprovedDevicesFromScanResult, where devices with an invalid certificate need the user's
 * consent before they are processed. Long operations report progress into the progress bar, share
 * the view model's ProgressCancelToken with the Cancel button, and end with UiButtonRefresh so
 * command availability is re-evaluated.
 */
#pragma warning disable CS0618, CA1416 // Type or member is obsolete, supported only on Windows

using DotNetPLog;
using SeltaRio.Controllers.Modals;
using SeltaRio.Controllers.Modals.Generic;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Controllers.Windows.Collectors.RapidDiscovery;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Controls.Modals.RapidDiscovery.InsecureSslWarningModal;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.RapidDiscovery;
using SeltaRio.Services.Windows.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums.RapidDiscovery;
using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Settings;
using GartaTro.AssetType.Discovery.CommandModels;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToExcel;
using GartaTro.RapidDiscovery.Orchestrator;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using static DotNetPLog.Strings;
using static GartaTro.Collector.Common.Helper.WinCredentialsUi;
using Application = System.Windows.Forms.Application;
using DataFormats = System.Windows.Forms.DataFormats;
using DragDropEffects = System.Windows.Forms.DragDropEffects;
using DragEventArgs = System.Windows.Forms.DragEventArgs;
using MessageBox = System.Windows.Forms.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace SeltaRio.Services.Windows.Collectors.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryServerSelectService : IService<RapidDiscoveryServerSelectViewModel>
    {
        /// <summary>
        /// Set only by GetViewModel. PromptForSaveConfig reads it and has no other way to reach the
        /// view model, so GetViewModel must run first.
        /// </summary>
        private RapidDiscoveryServerSelectViewModel? _viewModel;
        private readonly RapidDiscoveryServerSelectController _controller;
        /// <summary>
        /// Holds the discovered device list that every import, scan, removal, export and report in
        /// this class reads or changes. It is built once per service instance from the collector
        /// session.
        /// </summary>
        private readonly RapidDiscoveryOrchestrator? _orchestrator;
        private readonly IStateManager _stateManager;
        /// <summary>
        /// Filter last applied from the filter panel; null means AddServers shows every device.
        /// Imports, successful network or directory scans, and removing the last device reset it to
        /// null along with the filter count badge.
        /// </summary>
        private RapidDiscoveryFilter? CurrentFilter = null;
        /// <summary>
        /// Window handle of the most recently opened scan modal. ProcessScanModal captures it, and
        /// GetWindowsCredentials passes it to the Windows credential prompt as the prompt's owner.
        /// </summary>
        private IntPtr _ldapModalHandler;

        public RapidDiscoveryServerSelectService(RapidDiscoveryServerSelectController controller, IStateManager stateManager)
        {
            _controller = controller;
            _orchestrator = new RapidDiscoveryOrchestrator(AppRunner.CollectorSession);
            _stateManager = stateManager;
        }
        /// <summary>
        /// Offers to export the device list before leaving the screen, and only when the list has
        /// devices. The Yes command awaits the whole export before closing the prompt. Nothing is
        /// saved unless Yes is chosen.
        /// </summary>
        public void PromptForSaveConfig()
        {
            if (_viewModel.ServersExist.Value)
            {
                var saveConfigPrompt = new RapidDiscoverySavePromptController();

                var promptViewModel = new RapidDiscoverySavePromptViewModel();
                promptViewModel.YesButton.SetCommand(async (y) =>
                {
                    await SaveConfiguration();
                    saveConfigPrompt.CloseModal();
                }, null);
                saveConfigPrompt.SetDataContext(promptViewModel);

                saveConfigPrompt.ShowDialogModal();
            }
        }

        /// <summary>
        /// Builds a fresh view model with an empty device list, column headers and every selection
        /// flag cleared except NoneSelected, then wires the toolbar, list, progress, filter,
        /// navigation and sort commands to it. Most commands can execute only while IsInAction is
        /// false, so they grey out during any long operation. The export and report buttons start
        /// disabled; AddServers enables them once devices are loaded.
        /// </summary>
        public RapidDiscoveryServerSelectViewModel GetViewModel()
        {
            var viewModel = new RapidDiscoveryServerSelectViewModel
            {
                NoServersText = Strings.GetString(StringIndex.RD_NO_SERVERS_FOUND),
                ServersExist = new NotifyObject<bool>(),
                AllSelected = new NotifyObject<bool>(),
                PartialSelected = new NotifyObject<bool>(),
                NoneSelected = new NotifyObject<bool>() { Value = true },
                AnySelected = new NotifyObject<bool>(),
                TotalTargetsText = Strings.GetString(StringIndex.TOTAL_TARGETS),
                TotalTargets = new NotifyObject<int>(),
                OsFootNote = Strings.GetString(StringIndex.RD_OS_FOOTNOTE),
                ServersList = new NotifyObject<ObservableCollection<DeviceDisplay>> { Value = new ObservableCollection<DeviceDisplay>() },
                Header = new ServerDataHeader()
                {
                    NameText = Strings.GetString(StringIndex.HOST_NAME),
                    IpAddressText = Strings.GetString(StringIndex.IP_ADDRESS),
                    OsText = Strings.GetString(StringIndex.OS),
                    SslCertificateText = "SSL Certificate",
                    StatusText = Strings.GetString(StringIndex.STATUS),
                },
                ShowSslCertificateColumn = true
            };

            SetToolBarButtons(viewModel);
            SetServerListButtons(viewModel);
            SetProgressProps(viewModel);
            SetFilterProps(viewModel);

            var backButton = new ButtonObject
            {
                Text = Strings.GetString(StringIndex.BACK)
            };
            // Back first offers to save the current list in a modal prompt, and only then
            // navigates away.
            backButton.SetCommand((x) =>
            {
                PromptForSaveConfig();
                _controller.GoBack();
            }, (x) => !viewModel.IsInAction);
            backButton.IsDisabled.Value = false;

            var saveConfigurationButton = new ButtonObject
            {
                Text = Strings.GetString(StringIndex.RD_EXPORT_CONFIGURATION)
            };
            saveConfigurationButton.SetCommand(async (x) =>
            {
                await SaveConfiguration();
            }, (x) => !viewModel.IsInAction);
            saveConfigurationButton.IsDisabled.Value = true;

            var generateExcelReportButton = new ButtonObject
            {
                UpdatableText =
                {
                    Value = Strings.GetString(StringIndex.GENERATE_EXCEL_REPORT)
                }
            };
            generateExcelReportButton.SetCommand((x) =>
            {
                GenerateExcel(viewModel);
            }, (x) => !viewModel.IsInAction);
            generateExcelReportButton.IsDisabled.Value = true;

            viewModel.BackButton = backButton;
            viewModel.SaveConfigurationButton = saveConfigurationButton;
            viewModel.GenerateExcelReportButton = generateExcelReportButton;
            viewModel.NoFilterResultsParagraphOneText = Strings.GetString(StringIndex.RD_NO_FILTERS_NOTE_ONE);
            viewModel.NoFilterResultsParagraphTwoText = Strings.GetString(StringIndex.RD_NO_FILTERS_NOTE_TWO);

            // Each header click passes its column and a key selector. The IP address column orders
            // by IpAddressVersion; the other columns order by their displayed text.
            viewModel.SortHostName.SetCommand((x) =>
            {
                SortColumnBy(viewModel, SortColumn.HostName, (DeviceDisplay o) => o.HostName.Value);
            }, null);

            viewModel.SortIpAddress.SetCommand((x) =>
            {
                SortColumnBy(viewModel, SortColumn.IpAddress, (DeviceDisplay o) => o.IpAddressVersion);
            }, null);

            viewModel.SortOs.SetCommand((x) =>
            {
                SortColumnBy(viewModel, SortColumn.Os, (DeviceDisplay o) => o.OperatingSystemName.Value);
            }, null);

            viewModel.SortSslCertificate.SetCommand((x) =>
            {
                SortColumnBy(viewModel, SortColumn.SslCertificate, (DeviceDisplay o) => o.SslCertificateStatus.Value);
            }, null);

            viewModel.SortStatus.SetCommand((x) =>
            {
                SortColumnBy(viewModel, SortColumn.Status, (DeviceDisplay o) => o.StatusText.Value);
            }, null);

            // Stored so PromptForSaveConfig can reach the view model later.
            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Creates the toolbar commands. The single Progress instance created here forwards every
        /// report to the progress bar and is shared by every import started from this toolbar.
        /// </summary>
        private void SetToolBarButtons(RapidDiscoveryServerSelectViewModel viewModel)
        {
            var progress = new Progress<IProgressDetails>();
            progress.ProgressChanged += (s, e) => ProgressBarUpdate(e, viewModel);

            var ipRangeScanButton = new ButtonObject()
            {
                Text = "Network Scan"
            };
            ipRangeScanButton.SetCommand((x) =>
            {
                ProcessIpRangeScan(viewModel);
            }, (x) => !viewModel.IsInAction);

            var adScanButton = new ButtonObject()
            {
                Text = Strings.GetString(StringIndex.RD_SEARCH_ACTIVE_DIRECTORY)
            };
            adScanButton.SetCommand((x) =>
            {
                ProcessActiveDirectoryScan(viewModel);
            }, (x) => !viewModel.IsInAction);

            var importButton = new ButtonObject()
            {
                Text = Strings.GetString(StringIndex.RD_IMPORT_CONFIGURATION)
            };
            // Import reads a JSON device file picked in a dialog that opens in the executable's
            // folder. Closing the dialog without a file leaves everything unchanged.
            importButton.SetCommand((x) =>
            {
                AppRunner.Settings?.FolderList?.Clear();
                var folder = Path.GetDirectoryName(Application.ExecutablePath);
                var results = UtilityHelper.OpenFileDialog(false, new List<string> { "json" }, folder);
                var selectedFile = results.FirstOrDefault();
                if (selectedFile == null)
                {
                    return;
                }

                // A new token source replaces the view model's, so the Cancel button stops this
                // import rather than an earlier operation.
                var cancellationTokenSource = new CancellationTokenSource();
                viewModel.ProgressCancelToken = cancellationTokenSource;
                var cancellationToken = cancellationTokenSource.Token;
                Task.Run(async () =>
                {
                    viewModel.IsImporting.Value = true;
                    viewModel.ScanningText.Value = Strings.GetString(StringIndex.RD_IMPORTING_RESULTS);
                    viewModel.Progress.Value = 0;
                    try
                    {
                        AppRunner.Invoke(() => { WaitCursor.DisplayWaitCursor(); });
                        // Two progress steps: reading the file, then processing the approved
                        // devices. Each NextStepProgress call hands out the reporter for the next
                        // step.
                        var phaseProgress = new StepProgressHandler(progress, 2);
                        var devices = await _orchestrator!.ImportDevices(selectedFile, phaseProgress.NextStepProgress(), cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                        // The default cursor is restored while the certificate warning dialog may
                        // be open, and the wait cursor returns afterwards for processing.
                        AppRunner.Invoke(() => { WaitCursor.DisplayDefaultCursor(); });
                        var approvedDevices = GetApprovedDevicesFromScanResult(devices, cancellationTokenSource);
                        AppRunner.Invoke(() => { WaitCursor.DisplayWaitCursor(); });

                        // Declining the certificate dialog cancels this token inside
                        // GetApprovedDevicesFromScanResult. This check then ends the import before
                        // anything is processed.
                        cancellationToken.ThrowIfCancellationRequested();
                        await _orchestrator.ProcessDiscoveryScanResult(approvedDevices, phaseProgress.NextStepProgress(), cancellationToken);
                        phaseProgress.Complete();
                        // A successful import clears the filter and its badge and reloads the full
                        // list. CancellationToken.None ensures the reload is not skipped.
                        CurrentFilter = null;
                        viewModel.FilterCount.Value = 0;
                        AddServers(viewModel, CancellationToken.None);
                        AppRunner.Invoke(() => { WaitCursor.DisplayDefaultCursor(); });
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation, whether from the Cancel button or from a declined
                        // certificate dialog, only restores the cursor and shows no error.
                        AppRunner.Invoke(() => { WaitCursor.DisplayDefaultCursor(); });
                    }
                    catch (Exception e)
                    {
                        AppRunner.Invoke(() =>
                        {
                            WaitCursor.DisplayDefaultCursor();
                            var title = Strings.GetString(StringIndex.RD_SCAN_ERROR);
                            var body = AppRunner.UserFriendlyException(e);
                            AppRunner.DisplayErrorMessage(title, body.Message, false, false, e);
                        });
                    }
                    finally
                    {
                        // Runs after success, cancellation and error alike, so the import flag is
                        // cleared and button states are recalculated.
                        viewModel.IsImporting.Value = false;
                        viewModel.ScanCancelling = false;
                        UiButtonRefresh();
                    }
                });
            }, (x) => !viewModel.IsInAction);
            importButton.IsDisabled.Value = false;

            var credentialsButton = new ButtonObject()
            {
                Text = Strings.GetString(StringIndex.RD_MANAGE_CREDENTIALS)
            };
            credentialsButton.SetCommand((x) =>
            {
                RunCredentialManager(viewModel, CredentialManagerSource.CredentialManagerButton);
            }, (x) => !viewModel.IsInAction);

            var filterButton = new ButtonObject()
            {
                Text = Strings.GetString(StringIndex.RD_FILTER_INVENTORY)
            };
            filterButton.SetCommand((x) =>
            {
                SetDefaultButton(true);
                OpenFilter(viewModel);
            }, (x) => !viewModel.IsInAction);
            filterButton.IsDisabled.Value = !viewModel.ServersExist.Value;
            viewModel.IpRangeScanButton = ipRangeScanButton;
            viewModel.SearchActiveDirectoryButton = adScanButton;
            viewModel.ImportConfigurationButton = importButton;
            viewModel.CredentialManagerButton = credentialsButton;
            viewModel.FilterButton = filterButton;
        }

        /// <summary>
        /// Chooses which button the Enter key activates. While the filter panel is open it is the
        /// panel's Apply button; otherwise it is the two report buttons on the panel.
        /// </summary>
        private void SetDefaultButton(bool filterOpen)
        {
            var panel = _controller.GetPanel();
            panel.GenerateExcelButtonSpinnerOne.IsDefault = !filterOpen;
            panel.GenerateExcelButtonSpinnerTwo.IsDefault = !filterOpen;
            panel.FilterApply.IsDefault = filterOpen;
        }

        private void SetServerListButtons(RapidDiscoveryServerSelectViewModel viewModel)
        {
            var selectAllButton = new ButtonObject()
            {
                IsDisabled = { Value = false },
                Text = Strings.GetString(StringIndex.RD_SELECT_ALL)
            };

            var removeSelectedButton = new ButtonObject()
            {
                IsDisabled = { Value = false },
                Text = Strings.GetString(StringIndex.RD_REMOVE_SELECTED)
            };

            removeSelectedButton.SetCommand((command) =>
            {
                ProcessRemoveServers(viewModel);
            }, (canDoCommand) =>
            {
                return !viewModel.IsInAction;
            });

            var wmiScanButton = new ButtonObject()
            {
                IsDisabled = { Value = false },
                Text = Strings.GetString(StringIndex.RD_WMI_SCAN)
            };
            // WMI and SSH scans are blocked while any selected device is in the vCenter or
            // vCenter-Other category. For example, selecting two Windows servers and one
            // vCenter-Other device disables both buttons.
            wmiScanButton.SetCommand((command) => RunCredentialManager(viewModel, CredentialManagerSource.WmiButton), (canDoCommand) =>
            {
                return !viewModel.IsInAction && !viewModel.ServersList.Value.Any(device => device.Selected.Value && (device.OperatingSystemCategory == "vCenter" || device.OperatingSystemCategory == "vCenter-Other"));
            });

            var sshScanButton = new ButtonObject()
            {
                IsDisabled = { Value = false },
                Text = Strings.GetString(StringIndex.RD_SSH_SCAN)
            };
            sshScanButton.SetCommand((command) => RunCredentialManager(viewModel, CredentialManagerSource.SshButton), (canDoCommand) =>
            {
                return !viewModel.IsInAction && !viewModel.ServersList.Value.Any(device => device.Selected.Value && (device.OperatingSystemCategory == "vCenter" || device.OperatingSystemCategory == "vCenter-Other"));
            });
            var vCenterScanButton = new ButtonObject()
            {
                IsDisabled = { Value = false },
                Text = "vCenter Scan"
            };
            // The vCenter scan allows only selected devices whose category is exactly vCenter, so
            // a selected vCenter-Other device disables it too. With nothing selected, all three
            // scan buttons depend only on IsInAction.
            vCenterScanButton.SetCommand((command) => RunCredentialManager(viewModel, CredentialManagerSource.VCenterButton), (canDoCommand) =>
            {
                return !viewModel.IsInAction && !viewModel.ServersList.Value.Any(device => device.Selected.Value && device.OperatingSystemCategory != "vCenter");
            });

            viewModel.SelectAllButton = selectAllButton;
            viewModel.RemoveSelectedButton = removeSelectedButton;
            viewModel.WmiScanButton = wmiScanButton;
            viewModel.SshScanButton = sshScanButton;
            viewModel.vCenterScanButton = vCenterScanButton;
        }

        /// <summary>
        /// Gives the view model an initial token source, so Cancel always has one to cancel. Cancel
        /// marks the scan as cancelling, cancels whichever source the latest import or scan stored,
        /// and shows the wait cursor until that operation restores it. Cancel stays unavailable
        /// until the import or RunCredentialManager clears ScanCancelling.
        /// </summary>
        private void SetProgressProps(RapidDiscoveryServerSelectViewModel viewModel)
        {
            viewModel.ProgressCancelToken = new CancellationTokenSource();
            viewModel.CancelScan.SetCommand((x) =>
            {
                viewModel.ScanCancelling = true;
                viewModel.ProgressCancelToken.Cancel();
                WaitCursor.DisplayWaitCursor();
            }, (x) => !viewModel.ScanCancelling);
            viewModel.CancelScan.Text = Strings.GetString(StringIndex.CANCEL);
        }

        /// <summary>
        /// Builds the filter panel's view model and reuses it every time the panel opens. It sets
        /// up the Cancel, Apply and Add commands and fills the combo box choices from the field,
        /// condition and operand enums. Status rows are limited to Equals and DoesNotEqual, while
        /// text rows may use every condition. The status values themselves are filled later by
        /// AddServers.
        /// </summary>
        private void SetFilterProps(RapidDiscoveryServerSelectViewModel viewModel)
        {
            var filterModel = new RapidDiscoveryFilterViewModel();
            var cancelButton = new ButtonObject()
            {
                Text = Strings.GetString(StringIndex.CANCEL)
            };
            cancelButton.SetCommand((x) =>
            {
                // Cancel hides the panel without touching CurrentFilter. Rows typed since the
                // panel opened are discarded at the next opening by LoadFilterInfo.
                SetDefaultButton(false);
                viewModel.ShowFilterOptions.Value = false;
                viewModel.FilterButton.IsDisabled.Value = !viewModel.ServersExist.Value;
            }, null);

            var applyButton = new ButtonObject()
            {
                Text = Strings.GetString(StringIndex.RD_FILTER_APPLY)
            };
            applyButton.SetCommand((x) =>
            {
                SetDefaultButton(false);
                // Once created, the filter object is reused, and only its operand and conditions
                // are replaced.
                CurrentFilter = CurrentFilter ?? new RapidDiscoveryFilter();
                CurrentFilter.Operand = filterModel.OperandSelected.Value!.Value;
                // Each row becomes a condition. A Status row uses its status condition and chosen
                // status value; any other field uses its text condition and typed text. Select is
                // deferred, so Conditions reads the rows of this collection again each time it is
                // enumerated.
                CurrentFilter.Conditions = filterModel.Filters.Value.Select(s => new RapidDiscoveryFilterCondition
                {
                    Field = s.FieldSelected.Value!.Value,
                    Condition = s.FieldSelected.Value.Value == RapidDiscoveryFilterField.Status
                        ? s.StatusConditionSelected.Value.Value
                        : s.ConditionSelected.Value.Value,
                    Value = s.FieldSelected.Value.Value == RapidDiscoveryFilterField.Status
                        ? s.StatusSelected.Value.Value!
                        : s.TextSelected.Value
                });
                // The list reload runs on a background task, and the panel is hidden only after
                // the reload finishes.
                Task.Run(() =>
                {
                    AddServers(viewModel, CancellationToken.None, CurrentFilter);
                    viewModel.ShowFilterOptions.Value = false;
                });

                // The badge shows the number of conditions, which is zero when every row was
                // removed before applying.
                viewModel.FilterCount.Value = CurrentFilter.Conditions.Count();
            }, (x) =>
            {
                // Apply is allowed when there are no rows, or when every non-Status row has text.
                // For example, a Host name row with web and a Status row with a chosen value
                // enable it, while an extra IP address row with blank text disables it.
                return (!filterModel.Filters.Value.Any(a =>
                            a.FieldSelected.Value.Value != RapidDiscoveryFilterField.Status &&
                            string.IsNullOrWhiteSpace(a.TextSelected.Value))) ||
                       !filterModel.Filters.Value.Any();
            });

            var addFilterButton = new ButtonObject()
            {
                Text = Strings.GetString(StringIndex.RD_FILTER_ADD)
            };
            addFilterButton.SetCommand((x) =>
            {
                // A new row starts at the first entry of each choice list, with empty text.
                var myFilter = new Filters(filterModel.FieldValues.FirstOrDefault(),
                    filterModel.ConditionValues.FirstOrDefault(), filterModel.StatusConditionValues.FirstOrDefault(),
                    filterModel.StatusValues.FirstOrDefault());
                var removeButton = new ButtonObject();
                // Each row's remove command captures its own row object, so it removes exactly
                // that row.
                removeButton.SetCommand((r) => { RemoveFilter(viewModel, myFilter); }, null);
                myFilter.RemoveFilterButton = removeButton;
                myFilter.TextSelected.Value = "";
                filterModel.Filters.Value.Add(myFilter);
            }, null);

            filterModel.CancelButton = cancelButton;
            filterModel.ApplyButton = applyButton;
            filterModel.AddFilterButton = addFilterButton;
            filterModel.NoFiltersText = Strings.GetString(StringIndex.RD_NO_FILTERS);
            var fieldValues = Enum.GetValues(typeof(RapidDiscoveryFilterField))
                .Cast<RapidDiscoveryFilterField>()
                .Select(s => new ComboBoxItemObject<RapidDiscoveryFilterField>(RapidDiscoveryFilterFieldHelper.GetString(s), s)
                );
            filterModel.FieldValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterField>>(fieldValues);
            var conditionValues = Enum.GetValues(typeof(RapidDiscoveryCondition)).Cast<RapidDiscoveryCondition>()
                .Select(s => new ComboBoxItemObject<RapidDiscoveryCondition>(RapidDiscoveryConditionHelper.GetString(s), s));
            filterModel.ConditionValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>>(conditionValues);
            var statusConditionValues = new List<RapidDiscoveryCondition>
            {
                RapidDiscoveryCondition.Is,
                RapidDiscoveryCondition.IsNot
            }.Select(s => new ComboBoxItemObject<RapidDiscoveryCondition>(RapidDiscoveryConditionHelper.GetString(s), s));
            filterModel.StatusConditionValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>>(statusConditionValues);
            var operandValues = Enum.GetValues(typeof(RapidDiscoveryFilterLogicalOperand)).Cast<RapidDiscoveryFilterLogicalOperand>()
                .Select(s => new ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>(s.ToString(), s));
            filterModel.OperandValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>>(operandValues);
            viewModel.FilterViewModel = filterModel;
        }

        /// <summary>
        /// Shows the panel, disables the filter button while the panel is open, and rebuilds the
        /// rows from the last applied filter.
        /// </summary>
        private void OpenFilter(RapidDiscoveryServerSelectViewModel viewModel)
        {
            viewModel.ShowFilterOptions.Value = true;
            viewModel.FilterButton.IsDisabled.Value = true;
            LoadFilterInfo(viewModel);
        }

        /// <summary>
        /// Replaces the rows with ones rebuilt from CurrentFilter, so anything typed and not
        /// applied is dropped. A Status condition restores its status condition and value and
        /// leaves the text condition at the first entry; other fields restore their text condition
        /// and text and leave the status choices at their defaults. A saved value no longer in
        /// StatusValues yields a null selection from FirstOrDefault. With no filter, the first
        /// operand is selected and no rows appear.
        /// </summary>
        private void LoadFilterInfo(RapidDiscoveryServerSelectViewModel viewModel)
        {
            var filterModel = viewModel.FilterViewModel == null ? new RapidDiscoveryFilterViewModel() : viewModel.FilterViewModel;
            filterModel.Filters.Value = new ObservableCollection<Filters>();
            if (CurrentFilter != null)
            {
                filterModel.OperandSelected.Value = filterModel.OperandValues.FirstOrDefault(f => f.Value == CurrentFilter.Operand);
                foreach (var filter in CurrentFilter.Conditions)
                {
                    var isStatus = filter.Field == RapidDiscoveryFilterField.Status;
                    var myFilter = new Filters(
                        filterModel.FieldValues.FirstOrDefault(f => f.Value == filter.Field),
                        isStatus ? filterModel.ConditionValues.FirstOrDefault() : filterModel.ConditionValues.FirstOrDefault(f => f.Value == filter.Condition),
                        isStatus ?
                            filterModel.StatusConditionValues.FirstOrDefault(f => f.Value == filter.Condition) :
                            filterModel.StatusConditionValues.FirstOrDefault(),
                        isStatus ? filterModel.StatusValues.FirstOrDefault(f => f.Value == filter.Value) : filterModel.StatusValues.FirstOrDefault());
                    var removeButton = new ButtonObject();
                    removeButton.SetCommand((x) => { RemoveFilter(viewModel, myFilter); }, null);
                    myFilter.RemoveFilterButton = removeButton;
                    myFilter.TextSelected.Value = isStatus ? "" : filter.Value;
                    filterModel.Filters.Value.Add(myFilter);
                }
            }
            else
            {
                filterModel.OperandSelected.Value = filterModel.OperandValues.FirstOrDefault();
            }
        }

        /// <summary>
        /// Removes the row from the current rows collection and asks the list box to redraw its
        /// items.
        /// </summary>
        private void RemoveFilter(RapidDiscoveryServerSelectViewModel viewModel, Filters filter)
        {
            viewModel.FilterViewModel.Filters.Value.Remove(filter);

            _controller.Panel.FilterListBox.Items.Refresh();
        }

        /// <summary>
        /// Asks for a JSON file name, prefilled as devices.json or the first free numbered variant,
        /// and returns without exporting if the dialog is cancelled. Otherwise it exports the
        /// orchestrator's device list on a background task. Success and failure are each reported
        /// in a dialog.
        /// </summary>
        private async Task SaveConfiguration()
        {
            var folder = Path.GetDirectoryName(Application.ExecutablePath);
            var fileInfo = SaveAsPrompt("JSON Files (*.json)|*.json", folder, "devices", ".json");
            if (fileInfo == null)
            {
                return;
            }

            await Task.Run(async () =>
            {
                try
                {
                    await _orchestrator!.ExportDevices(fileInfo.FullName);
                    var title = Strings.GetString(StringIndex.RD_SUCCESSFUL_EXPORT);
                    var body = Strings.GetString(StringIndex.RD_SUCCESSFUL_EXPORT_DETAILS);
                    AppRunner.Invoke(() => new GenericMessageController(Models.ViewModels.Modals.MessageType.Information, title, body).ShowDialogModal());
                }
                catch (Exception e)
                {
                    var title = Strings.GetString(StringIndex.RD_SCAN_ERROR);
                    AppRunner.Invoke(() =>
                    {
                        var body = AppRunner.UserFriendlyException(e);
                        AppRunner.DisplayErrorMessage(title, body.Message, false, false, e);
                    });
                }
            });
        }
        /// <summary>
        /// Shows a confirmation modal with the number of selected rows. Removal happens only when
        /// the modal's remove command runs.
        /// </summary>
        private void ProcessRemoveServers(RapidDiscoveryServerSelectViewModel viewModel)
        {
            var removeButton = new ButtonObject();
            removeButton.SetCommand((x) =>
            {
                RemoveServers(viewModel);
            }, null);
            var modal = new RapidDiscoveryRemoveController(new RapidDiscoveryRemoveViewModel()
            {
                RemoveButton = removeButton,
                ServerCount = viewModel.ServersList.Value.Count(c => c.Selected.Value)
            });
            modal.OpenModal();
        }

        /// <summary>
        /// On a background task, removes the selected devices by Id from the orchestrator, then
        /// reloads the list with the current filter so the view matches the remaining devices. When
        /// no devices remain, ServersExist is cleared and the filter and badge are reset. The
        /// reload itself sets ServersExist to true whenever the orchestrator returns a list, so
        /// this check runs after it.
        /// </summary>
        private void RemoveServers(RapidDiscoveryServerSelectViewModel viewModel)
        {
            Task.Run(() =>
            {
                viewModel.IsRemoving.Value = true;
                AppRunner.Invoke(() => { WaitCursor.DisplayWaitCursor(); });
                var servers = viewModel.ServersList.Value.Where(w => w.Selected.Value).Select(s => s.Id);
                _orchestrator.RemoveDevices(servers);
                AddServers(viewModel, CancellationToken.None, CurrentFilter);
                if (_orchestrator.GetDevicesCount() == 0)
                {
                    viewModel.ServersExist.Value = false;
                    CurrentFilter = null;
                    viewModel.FilterCount.Value = 0;
                }
                AppRunner.Invoke(() => { WaitCursor.DisplayDefaultCursor(); });
                viewModel.IsRemoving.Value = false;
                UiButtonRefresh();
            });
        }

        /// <summary>
        /// Steps the sort for a column header. Clicking a different column always starts at
        /// Ascending; clicking the current column asks GetNextDirection for the next state. None
        /// restores the load order kept in each row's Index, while Ascending and Descending order
        /// by the key selector. The sorted rows go into a new collection, and each row keeps its
        /// selection state.
        /// </summary>
        private void SortColumnBy(RapidDiscoveryServerSelectViewModel viewModel, SortColumn sortColumn, Func<DeviceDisplay, object> sortFunc)
        {
            // Example: with the list sorted by host name, clicking the IP address header gives
            // Ascending for IP address whatever the previous direction was.
            var direction = viewModel.SortColumn.Value != sortColumn ? SortDirection.Ascending : viewModel.SortDirection.Value.GetNextDirection();

            IEnumerable<DeviceDisplay>? newList;
            if (direction == SortDirection.None)
            {
                newList = viewModel.ServersList.Value.OrderBy(o => o.Index);
            }
            else if (direction == SortDirection.Ascending)
            {
                newList = viewModel.ServersList.Value.OrderBy(o => sortFunc(o));
            }
            else
            {
                newList = viewModel.ServersList.Value.OrderByDescending(o => sortFunc(o));
            }

            viewModel.ServersList.Value = new ObservableCollection<DeviceDisplay>(newList);
            viewModel.SortDirection.Value = direction;
            viewModel.SortColumn.Value = sortColumn;
        }

        /// <summary>
        /// Reloads the displayed rows from the orchestrator, filtered when a filter is given, and
        /// resets the screen around them. Selection flags return to none, sorting is cleared, and
        /// the report, export and filter buttons are enabled. A null device list leaves the screen
        /// untouched, and a cancelled token stops the reload before the list is replaced. The
        /// filter's status choices are rebuilt from the statuses the orchestrator reports as valid.
        /// </summary>
        private void AddServers(RapidDiscoveryServerSelectViewModel viewModel, CancellationToken cancellationToken, RapidDiscoveryFilter? filter = null)
        {
            var servers = _orchestrator.GetDevices(filter);
            if (servers == null)
            {
                return;
            }

            // The position in the returned list becomes Index, which SortColumnBy uses to restore
            // this order.
            var displayServers = servers.Select((s, i) => new DeviceDisplay(s, i));
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            viewModel.ServersList.Value = new ObservableCollection<DeviceDisplay>(displayServers);
            viewModel.ServersExist.Value = true;
            viewModel.FilterButton.IsDisabled.Value = false;
            viewModel.TotalTargets.Value = displayServers.Count();
            viewModel.AllSelected.Value = false;
            viewModel.PartialSelected.Value = false;
            viewModel.NoneSelected.Value = true;
            viewModel.AnySelected.Value = false;
            viewModel.GenerateExcelReportButton.IsDisabled.Value = false;
            viewModel.SaveConfigurationButton.IsDisabled.Value = false;
            viewModel.SortColumn.Value = SortColumn.None;
            viewModel.SortDirection.Value = SortDirection.None;
            var statuses = _orchestrator.GetValidStatuses().Select(s => new ComboBoxItemObject<string>(s.ToString(), s));
            viewModel.FilterViewModel.StatusValues = new ObservableCollection<ComboBoxItemObject<string>>(statuses);
        }

        /// <summary>
        /// Writes the spreadsheet report. It returns at once if a report or scan is already
        /// running, or if the save dialog is cancelled. Otherwise it builds a manifest consumer for
        /// the chosen folder and file name from the collector session, commits the orchestrator's
        /// data into it, records the file path in the state manager under the Excel success key,
        /// and shows the result modal. On error a dialog is shown instead; either way the button
        /// text, IsProcessing and command states are restored.
        /// </summary>
        private void GenerateExcel(RapidDiscoveryServerSelectViewModel viewModel)
        {
            if (viewModel.IsProcessing.Value || viewModel.IsScanning.Value)
            {
                return;
            }

            var fileInfo = GetSaveLocation();
            if (fileInfo == null)
            {
                return;
            }

            viewModel.IsProcessing.Value = true;
            viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.RD_GENERATING_EXCEL);
            WaitCursor.DisplayWaitCursor();
            var progress = new Progress<IProgressDetails>();
            var cancelTokenSource = new CancellationTokenSource();
            var name = fileInfo.Name;
            var path = fileInfo.DirectoryName;
            Task.Run(async () =>
            {
                var config = new SaveToExcelConfig
                {
                    AssetType = "RapidDiscovery",
                    Path = path,
                    Filename = name
                };
                try
                {
                    var consumer = await ((IManifestConsumerProvider)AppRunner.CollectorSession).MakeManifestConsumerAsync(config, progress, cancelTokenSource.Token);
                    await _orchestrator!.Commit(consumer, progress, cancelTokenSource.Token);
                    _stateManager.Add(SuccessKeyHelper.GetKeyString(SuccessKey.ExcelPath), fileInfo.FullName);
                    AppRunner.Invoke(() =>
                    {
                        WaitCursor.DisplayDefaultCursor();
                        new ResultModalController(new ResultModalModel { FilePath = fileInfo.FullName }).OpenModal();
                        viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.GENERATE_EXCEL_REPORT);
                    });
                }
                catch (Exception e)
                {
                    AppRunner.Invoke(() =>
                    {
                        WaitCursor.DisplayDefaultCursor();
                        var title = Strings.GetString(StringIndex.RD_SCAN_ERROR);
                        var body = AppRunner.UserFriendlyException(e);
                        AppRunner.DisplayErrorMessage(title, body.Message, false, false, e);
                        viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.GENERATE_EXCEL_REPORT);
                    });
                }

                viewModel.IsProcessing.Value = false;
                UiButtonRefresh();
            });
        }

        /// <summary>
        /// Proposes a file name in the executable's folder, made of a fixed prefix and the current
        /// date as month_day_year without leading zeros.
        /// </summary>
        private FileInfo? GetSaveLocation()
        {
            var folder = Path.GetDirectoryName(Application.ExecutablePath);
            var date = DateTime.Now.ToString("M_d_yyyy");
            var defaultFileName = "GartaTro_" + date;
            return SaveAsPrompt("Excel Files (*.xlsx)|*.xlsx", folder, defaultFileName, ".xlsx");
        }

        /// <summary>
        /// Shows a Windows Forms save dialog and returns the chosen file, or null when cancelled. A
        /// null folder falls back to the executable's folder. When both a name and an extension are
        /// given, the prefilled name skips existing files by adding a counter: if devices.json
        /// exists the name becomes devices (1).json, and if that exists too, devices (2).json. If
        /// either is missing, the name field starts empty.
        /// </summary>
        private FileInfo? SaveAsPrompt(string filter, string? defaultPath = null, string? defaultFileName = null, string? defaultExtension = null)
        {
            using var sfd = new SaveFileDialog();
            sfd.Filter = filter;

            if (defaultPath == null)
            {
                defaultPath = Path.GetDirectoryName(Application.ExecutablePath);
            }
            sfd.InitialDirectory = defaultPath;

            var prefillFileName = string.Empty;
            if (defaultFileName != null && defaultExtension != null)
            {
                var prefillFeatureFilePath = Path.Combine(defaultPath, defaultFileName + defaultExtension);
                var prefillIterationPart = 1;
                while (System.IO.File.Exists(prefillFeatureFilePath))
                {
                    prefillFeatureFilePath = Path.Combine(defaultPath, $"{defaultFileName} ({prefillIterationPart++}){defaultExtension}");
                }
                prefillFileName = Path.GetFileName(prefillFeatureFilePath);
            }

            sfd.FileName = prefillFileName;
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return new FileInfo(sfd.FileName);
            }

            return null;
        }

        /// <summary>
        /// Opens the network scan modal, prefilled with the local IPv4 subnet, and wires its scan
        /// button to a two-step action: ping discovery of the entered ranges, names or addresses,
        /// then certificate approval and processing. The action blocks on the orchestrator's tasks
        /// with Result and Wait, so failures arrive wrapped in AggregateException. The wrapper from
        /// CreateScanProcessAction reloads the list afterwards.
        /// </summary>
        private void ProcessIpRangeScan(RapidDiscoveryServerSelectViewModel viewModel)
        {
            var modalViewModel = new RapidDiscoveryScanModalViewModel()
            {
                ModalMaxWidth = 718,
                WindowTitle = "Network Scan",
                Title = "Network Scan",
                Paragraph = "Provide one or more IP Ranges, DNS network names, hostnames, or individual IP addresses.  Rapid Discovery will issue an ICMP Ping request to each address.  If a range is provided, Rapid Discovery will issue the ping to each address in the range.  Only IPv4 address ranges are supported.  Multiple ranges can be provided separated by either commas or lines.",
                TextBox = new TextBoxObject()
                {
                    Title = Strings.GetString(StringIndex.RD_IP_RANGE_LABEL),
                    Content = GetLocalIpSubNet(),
                    Examples = "e.g. 192.168.1.1/24, 192.168.0.0/255.255.0.0, 192.168.0.1-192.168.0.255, somehostname.onmydomain.com",
                    Hint = Strings.GetString(StringIndex.RD_IP_RANGE_HINT),
                    AllowMultiLine = { Value = true }
                }
            };

            var command = CreateScanProcessAction((input) =>
            {
                // Holds the optional DNS server address. IPAddress.Parse throws FormatException on
                // text that is not an IP address.
                IPAddress[]? dnsIpAddresses = null;
                if (!string.IsNullOrWhiteSpace(input.Dns))
                {
                    dnsIpAddresses = new[] { IPAddress.Parse(input.Dns) };
                }

                // Set before discovery starts. The reload in CreateScanProcessAction still checks
                // the token, so a cancelled scan leaves the list as it was.
                input.DidScanExecute = true;

                var phaseProgress = new StepProgressHandler(input.Progress, 2);
                var devices = _orchestrator.DoNetworkDiscovery(dnsIpAddresses, input.Input, phaseProgress.NextStepProgress(), input.CancellationTokenSource.Token).Result;
                var approvedDevices = GetApprovedDevicesFromScanResult(devices, input.CancellationTokenSource);
                _orchestrator.ProcessDiscoveryScanResult(approvedDevices, phaseProgress.NextStepProgress(), input.CancellationTokenSource.Token).Wait();
                phaseProgress.Complete();
            }, viewModel);

            ProcessScanModal(command, modalViewModel);
        }

        /// <summary>
        /// Splits scan results by certificate status. Devices whose status reads invalid, in any
        /// letter case, need approval; all others pass straight through. When some need approval,
        /// the warning modal lists them and the ones the user ticks are added back by Id. Closing
        /// or refusing the dialog cancels the given token source, so the caller's next step stops.
        /// The result is ordered by parsed IP address; for example, five devices with two invalid
        /// certificates and one ticked yield four devices.
        /// </summary>
        private List<RapidDiscoveryDevice> GetApprovedDevicesFromScanResult(List<RapidDiscoveryDevice> devices, CancellationTokenSource? cancellationTokenSource)
        {
            // This is a deferred query. Except, Any, ToList and the final Where each evaluate it
            // again over the same devices list.
            var devicesWithSslIssues = devices.Where(device =>
                !string.IsNullOrEmpty(device.SslCertificateStatus) && device.SslCertificateStatus!.ToLowerInvariant().Equals("invalid"));

            var approvedDevices = devices.Except(devicesWithSslIssues).ToList();

            if (devicesWithSslIssues.Any())
            {
                IInsecureSslWarningModal? modal = null;
                bool? dialogResult = null;

                // The modal is created and shown through AppRunner.Invoke, and its result is read
                // afterwards from the captured variables.
                AppRunner.Invoke(() =>
                {
                    modal = InsecureSslWarningModalFactory.Create(devicesWithSslIssues.ToList());
                    dialogResult = modal.Window.ShowDialog();
                });

                if (dialogResult == true && modal?.SelectedDevices != null)
                {
                    approvedDevices.AddRange(devicesWithSslIssues.Where(device => modal.SelectedDevices.Contains(device.Id)));
                }
                else
                {
                    cancellationTokenSource?.Cancel();
                }
            }

            return approvedDevices.OrderBy(device => device.ParsedIpAddress).ToList();
        }

        /// <summary>
        /// Fetches the organizational units under the LDAP path and stores them on the scan model,
        /// each one initially selected. If the first attempt fails with an authentication error,
        /// the user is asked for Windows credentials, the options take them, and the fetch is
        /// retried once. An empty user name or a closed prompt ends with an authentication
        /// exception carrying the cancelled message. Other failures are caught here but are thrown
        /// again when Result is read on the faulted task.
        /// </summary>
        private void UpdateOuList(ScanCommandModel model, ActiveDirectoryScanOptions adOptions)
        {
            Task<IEnumerable<string>>? ouResults = null;
            try
            {
                ouResults = _orchestrator.GetActiveDirectoryOrganizationalUnits(adOptions, model.Progress, model.CancellationTokenSource.Token);
                ouResults.Wait();
            }
            catch (AggregateException ex)
            {
                if (ex.InnerException as RapidDiscoveryOrchestratorAuthenticationException != null)
                {
                    ICredentialResult? credentialResult = GetWindowsCredentials();
                    if (credentialResult == null || string.IsNullOrWhiteSpace(credentialResult.Username))
                    {
                        throw new RapidDiscoveryOrchestratorAuthenticationException(Strings.GetString(StringIndex.RD_AD_LDAP_CANCELLED));
                    }

                    adOptions.Username = credentialResult.Username;
                    adOptions.Password = credentialResult.Password;
                    ouResults = _orchestrator.GetActiveDirectoryOrganizationalUnits(adOptions, model.Progress, model.CancellationTokenSource.Token);
                    ouResults.Wait();
                }
            }

            var ous = ouResults!.Result.Select((s, i) => new OuDisplayModel(s, true)).ToList();
            model.OuList = new ObservableCollection<OuDisplayModel>(ous);
        }

        /// <summary>
        /// Prepares the directory scan modal on a background task, using the default LDAP path of
        /// the current domain, then opens it through AppRunner.Invoke. The scan action runs in two
        /// rounds that share the captured adOptions. The first press connects and lists the
        /// organizational units, and if there is more than one it stops so the user can choose; the
        /// next press scans the chosen units. With zero or one unit, the first press goes straight
        /// on to the scan.
        /// </summary>
        private void ProcessActiveDirectoryScan(RapidDiscoveryServerSelectViewModel viewModel)
        {
            Task.Run(() =>
            {
                viewModel.IsLoadingAdScan = true;
                AppRunner.Invoke(() => { WaitCursor.DisplayWaitCursor(); });
                var modalViewModel = new RapidDiscoveryScanModalViewModel();
                modalViewModel.Title = Strings.GetString(StringIndex.RD_AD_MODAL_TITLE);
                modalViewModel.WindowTitle = "Active Directory Scan";
                modalViewModel.Paragraph = Strings.GetString(StringIndex.RD_AD_MODAL_SUBTITLE);
                modalViewModel.TextBox = new TextBoxObject()
                {
                    Title = Strings.GetString(StringIndex.RD_AD_MODAL_URL_LABEL),
                    Content = GetDefaultLdap()
                };
                modalViewModel.OuListRequired = true;

                ActiveDirectoryScanOptions? adOptions = null;
                var scanDiscoveryAction = new Action<ScanCommandModel>((input) =>
                {
                    // OuList is null only on the first press. Later presses skip rebuilding the
                    // options and reuse the ones kept in adOptions.
                    if (input.OuList == null)
                    {
                        adOptions = new ActiveDirectoryScanOptions { AdPath = input.Input };
                        if (!string.IsNullOrWhiteSpace(input.Dns))
                        {
                            adOptions.DnsServers = new[] { IPAddress.Parse(input.Dns) };
                        }

                        UpdateOuList(input, adOptions);

                        // DidScanExecute false tells the wrapper not to reload the list, since
                        // nothing has been scanned yet.
                        if (input.OuList != null && input.OuList.Count() > 1)
                        {
                            input.DidScanExecute = false;
                            return;
                        }

                        input.UpdateScanPhase(ScanPhase.Scanning);
                        input.UpdateScanButtonText("Scanning...");
                    }

                    if (input.OuList != null)
                    {
                        // Units are restricted only when at least one is unticked. With all of
                        // them ticked, OrganizationalUnits is left unset.
                        if (input.OuList.Count(c => !c.Selected.Value) > 0)
                        {
                            adOptions!.OrganizationalUnits = input.OuList.Where(w => w.Selected.Value).Select(s => s.Name);
                        }
                    }

                    input.DidScanExecute = true;
                    adOptions!.GetOrganizationalUnitsOnConnect = false;

                    var phaseProgress = new StepProgressHandler(input.Progress, 2);
                    var devices = _orchestrator.DoActiveDirectoryDiscovery(adOptions, phaseProgress.NextStepProgress(), input.CancellationTokenSource.Token).Result;
                    var approvedDevices = GetApprovedDevicesFromScanResult(devices, input.CancellationTokenSource);
                    _orchestrator.ProcessDiscoveryScanResult(approvedDevices, phaseProgress.NextStepProgress(), input.CancellationTokenSource.Token).Wait();
                    phaseProgress.Complete();
                });
                var fullScanAction = CreateScanProcessAction(scanDiscoveryAction, viewModel);

                viewModel.IsLoadingAdScan = false;
                AppRunner.Invoke(() =>
                {
                    WaitCursor.DisplayDefaultCursor();
                    ProcessScanModal(fullScanAction, modalViewModel);
                });
            });
        }

        /// <summary>
        /// Prompts for generic Windows credentials, with the last scan modal's handle as owner. The
        /// result may be null.
        /// </summary>
        private ICredentialResult? GetWindowsCredentials()
        {
            return WinCredentialsUi.PromptForGenericCredentials(
                _ldapModalHandler,
                Strings.GetString(StringIndex.RD_AD_LDAP_MISSING),
                Strings.GetString(StringIndex.RD_AD_LDAP_OPTIONAL));
        }

        private string GetDefaultLdap()
        {
            try
            {
                var domain = Domain.GetCurrentDomain();
                var fullArray = domain?.Name;
                if (string.IsNullOrWhiteSpace(fullArray))
                {
                    return string.Empty;
                }

                var fullSplit = fullArray.Split('.');
                return $"LDAP://{fullArray}/{string.Join(",", fullSplit.Select(r => $"DC={r}"))}";
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        public static string GetLocalIpSubNet()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            var subnetByte = host?.AddressList.FirstOrDefault(r => r.AddressFamily == AddressFamily.InterNetwork);
            if (subnetByte != null)
            {
                return subnetByte + "/24";
            }

            return string.Empty;
        }

        /// <summary>
        /// Attaches the scan action to a new scan button, opens the scan modal and keeps the
        /// modal's window handle for the credential prompt.
        /// </summary>
        private void ProcessScanModal(Action<ScanCommandModel> command, RapidDiscoveryScanModalViewModel modalViewModel)
        {
            var scanButton = new ButtonObject();
            scanButton.SetCommand<ScanCommandModel, object>(command, null);
            scanButton.UpdatableText = new NotifyObject<string>();
            modalViewModel.ScanButton = scanButton;
            var modalController = new RapidDiscoveryScanModalController(modalViewModel);
            modalController.OpenModal();
            _ldapModalHandler = modalController.GetModalHandler();
        }

        /// <summary>
        /// Wraps a discovery action so that, once the action reports a scan ran, the filter and its
        /// badge are cleared and the list is reloaded. The reload receives the scan's token, so a
        /// scan cancelled by the user or by a declined certificate dialog leaves the list
        /// unchanged. An exception from the action skips the reload and propagates to the scan
        /// button.
        /// </summary>
        private Action<ScanCommandModel> CreateScanProcessAction(Action<ScanCommandModel> scanDiscoveryAction, RapidDiscoveryServerSelectViewModel selectServerViewModel)
        {
            return new Action<ScanCommandModel>((input) =>
            {
                scanDiscoveryAction(input);
                if (input.DidScanExecute)
                {
                    CurrentFilter = null;
                    selectServerViewModel.FilterCount.Value = 0;
                    AddServers(selectServerViewModel, input.CancellationTokenSource.Token);
                }
            });
        }

        /// <summary>
        /// Opens the credential manager for a WMI, SSH or vCenter scan, or from the toolbar, and
        /// starts a scan only when the modal sets RunScan. The scan runs on a background task over
        /// the Ids of the selected rows and the ticked credential groups. Each device result goes
        /// through DeviceUpdate, progress goes to the progress bar, and a summary modal follows;
        /// vCenter scans use the detailed summary with host and virtual machine counts.
        /// </summary>
        private void RunCredentialManager(RapidDiscoveryServerSelectViewModel viewModel, CredentialManagerSource source)
        {
            var modalViewModel = new RapidDiscoveryCredentialManagerViewModel();
            var modalController = new RapidDiscoveryCredentialManagerController(modalViewModel, _orchestrator, source);
            modalController.ShowDialogModal();

            if (modalViewModel.RunScan)
            {
                Task.Run(async () =>
                {
                    // Each scan gets a new token source, which the Cancel button then targets, so
                    // an earlier cancellation does not stop this scan.
                    viewModel.ProgressCancelToken = new CancellationTokenSource();
                    viewModel.ScanningText.Value = string.Format(Strings.GetString(StringIndex.RD_SCANNING_TARGETS), source == CredentialManagerSource.SshButton ? "SSH" : source == CredentialManagerSource.WmiButton ? "WMI" : "vCenter");
                    viewModel.Progress.Value = 0;
                    // Collects the Ids of the selected rows, which the orchestrator uses to pick
                    // the devices to scan.
                    var hostNames = viewModel.ServersList.Value.Where(deviceDisplay => deviceDisplay.Selected.Value).Select(deviceDisplay => deviceDisplay.Id).ToList();
                    var credentialGroupIds = modalViewModel.GroupSelectViewModel!.CredentialGroups.Value.Where(credentialGroupSelect => credentialGroupSelect.Selected.Value).Select(credentialGroupSelect => credentialGroupSelect.Id);

                    var progress = new Progress<IProgressDetails>();
                    progress.ProgressChanged += (sender, progressDetails) => ProgressBarUpdate(progressDetails, viewModel);
                    viewModel.IsScanning.Value = true;
                    RapidDiscoveryScanResult? results = null;

                    try
                    {
                        if (source == CredentialManagerSource.SshButton)
                        {
                            results = await _orchestrator!.DoSshScan(hostNames, credentialGroupIds, device => DeviceUpdate(device, viewModel), progress, viewModel.ProgressCancelToken.Token);
                        }
                        else if (source == CredentialManagerSource.WmiButton)
                        {
                            results = await _orchestrator!.DoWmiScan(hostNames, credentialGroupIds, device => DeviceUpdate(device, viewModel), progress, viewModel.ProgressCancelToken.Token);
                        }
                        else if (source == CredentialManagerSource.VCenterButton)
                        {
                            results = await _orchestrator!.DoVCenterScan(hostNames, credentialGroupIds, device => DeviceUpdate(device, viewModel), progress, viewModel.ProgressCancelToken.Token);
                            // A vCenter scan with at least one success reloads the list from the
                            // orchestrator, which also resets selection and sorting.
                            if (results.SuccessResults > 0)
                            {
                                AddServers(viewModel, viewModel.ProgressCancelToken.Token);
                            }
                        }

                        // A source that matches none of the scan branches, such as the toolbar
                        // button, leaves results null and leads to the error dialog.
                        if (results == null)
                        {
                            throw new Exception("Error while processing scan.");
                        }

                        var scanViewModel = new RapidDiscoveryScanSummaryViewModel
                        {
                            ScanType = source,
                            SuccessCount = results.SuccessResults,
                            FailCount = results.FailedResults,
                        };

                        var richScanViewModel = new RapidDiscoveryRichScanSummaryViewModel()
                        {
                            ScanType = source,
                            SuccessCount = results.SuccessResults,
                            FailCount = results.FailedResults,
                            SuccessHostCount = results.HostSuccessCount,
                            SuccessVmCount = results.VirtualMachineSuccessCount,
                        };

                        AppRunner.Invoke(() =>
                        {
                            // After a cancel, the wait cursor set by the Cancel button is restored
                            // before the summary is shown.
                            if (viewModel.ScanCancelling)
                            {
                                WaitCursor.DisplayDefaultCursor();
                            }

                            if (source == CredentialManagerSource.VCenterButton)
                            {
                                var modal = new RapidDiscoveryRichScanSummaryController(richScanViewModel);
                                modal.ShowDialogModal();
                            }
                            else
                            {
                                var modal = new RapidDiscoveryScanSummaryController(scanViewModel);
                                modal.ShowDialogModal();
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        // An error raised after a cancel request is treated as the cancellation
                        // itself: only the cursor is restored and no dialog is shown.
                        if (!viewModel.ProgressCancelToken.IsCancellationRequested)
                        {
                            AppRunner.Invoke(() =>
                            {
                                var title = Strings.GetString(StringIndex.RD_SCAN_ERROR);
                                var body = AppRunner.UserFriendlyException(e);
                                AppRunner.DisplayErrorMessage(title, body.Message, false, false, e);
                                viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.GENERATE_EXCEL_REPORT);
                            });
                        }
                        else
                        {
                            AppRunner.Invoke(WaitCursor.DisplayDefaultCursor);
                        }
                    }

                    // These resets run after success and after a handled failure alike,
                    // re-enabling Cancel and the other commands.
                    viewModel.ScanCancelling = false;
                    viewModel.IsScanning.Value = false;
                    UiButtonRefresh();
                });
            }
        }

        /// <summary>
        /// Makes WPF query every command's CanExecute again, so buttons update after background
        /// work changes the flags they depend on.
        /// </summary>
        private void UiButtonRefresh()
        {
            AppRunner.Invoke(CommandManager.InvalidateRequerySuggested);
        }

        /// <summary>
        /// Applies one device result from a running scan to its row, matched by Id. Devices with no
        /// row, such as those hidden by a filter, are ignored. A device whose scan ended in Error
        /// is removed from the list and the total count is recomputed; otherwise the row takes the
        /// device's new data.
        /// </summary>
        private void DeviceUpdate(RapidDiscoveryDevice device, RapidDiscoveryServerSelectViewModel viewModel)
        {
            var uiDevice = viewModel.ServersList.Value.FirstOrDefault(f => f.Id == device.Id);
            if (uiDevice == null)
            {
                return;
            }

            if (device.Status.Status == RapidDiscoveryScanStatus.Error)
            {
                AppRunner.Invoke(() => viewModel.ServersList.Value.Remove(uiDevice));
                viewModel.TotalTargets.Value = viewModel.ServersList.Value.Count();
                return;
            }

            uiDevice.UpdateDevice(device);
        }

        /// <summary>
        /// Shows the reported percentage in the bound progress value, which each new import or scan
        /// first resets to zero.
        /// </summary>
        private void ProgressBarUpdate(IProgressDetails progress, RapidDiscoveryServerSelectViewModel viewModel)
        {
            viewModel.Progress.Value = progress.ProgressPercentage;
        }
    }
}
