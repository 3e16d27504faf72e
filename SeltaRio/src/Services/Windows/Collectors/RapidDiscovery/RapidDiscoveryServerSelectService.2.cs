/*
 * Runs the server-selection page of a discovery workflow. It builds the page's view model, wires
 * every command, and sends each user action to a single orchestrator that holds the device list:
 * network or directory scan, import, filter, remove, WMI or SSH scan, configuration export and
 * Excel report. After an action that changes devices, AddServers reads the devices back from the
 * orchestrator, rebuilds the displayed list and resets selection and sort state. GetViewModel must
 * run first, because it stores the view model that the other public entry point reads. Long work
 * runs in Task.Run, UI-bound steps go through AppRunner.Invoke, and UiButtonRefresh then makes
 * commands re-check CanExecute.
 */
using DotNetPLog;
using SeltaRio.Controllers.Generic;
using SeltaRio.Controllers.Modals;
using SeltaRio.Controllers.Modals.Generic;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Controllers.Windows.Collectors.RapidDiscovery;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Controls.Pages.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.RapidDiscovery;
using SeltaRio.Services.Windows.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Enums.RapidDiscovery;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.Discovery.CommandModels;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Helpers;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Services;
using GartaTro.Consumer.SaveToExcel;
using GartaTro.RapidDiscovery.Orchestrator;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.Exceptions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Remoting;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static DotNetPLog.Strings;
using static GartaTro.Collector.Common.Helper.WinCredentialsUi;

namespace SeltaRio.Services.Windows.Collectors.RapidDiscovery
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class RapidDiscoveryServerSelectService : IService<RapidDiscoveryServerSelectViewModel>
    {
        private const string _tempUnavailableTitle = "Unavailable";
        private const string _tempUnavailableMessage = "Sorry, this feature is currently unavailable for use.";
        private const string _devicesFileName = "devices.json";

        /// <summary>
        /// Set only by GetViewModel. PromptForSaveConfig dereferences it, so calling that method
        /// before GetViewModel throws a NullReferenceException.
        /// </summary>
        private RapidDiscoveryServerSelectViewModel _viewModel;

        private readonly RapidDiscoveryServerSelectController _controller;

        /// <summary>
        /// Built here rather than injected, over AppRunner.CollectorSession. Every scan, import,
        /// export, removal and report on this page reads or changes the device set through this one
        /// instance.
        /// </summary>
        private readonly RapidDiscoveryOrchestrator _orchestrator;
        private readonly IStateManager _stateManager;

        /// <summary>
        /// Null means no filter is active. The filter panel's Apply button creates and updates it.
        /// Removal reuses it when reloading the list. Imports, executed scans and the removal of
        /// the last device reset it to null.
        /// </summary>
        private RapidDiscoveryFilter CurrentFilter;
        /// <summary>
        /// Owner window handle for the LDAP credential prompt. It stays IntPtr.Zero until
        /// ProcessScanModal has opened a scan modal, and it then holds the handle of the most
        /// recent one.
        /// </summary>
        private IntPtr _ldapModalHandler = IntPtr.Zero;

        public RapidDiscoveryServerSelectService(
            RapidDiscoveryServerSelectController controller,
            IStateManager stateManager)
        {
            _controller = controller;

            _orchestrator = new RapidDiscoveryOrchestrator(AppRunner.CollectorSession);
            _stateManager = stateManager;
        }

        public void PromptForSaveConfig()
        {
            // With no servers there is nothing to export, so no prompt appears. AddServers sets
            // this flag to true, and RemoveServers sets it back to false once the orchestrator
            // holds no devices.
            if (!_viewModel.ServersExist.Value)
            {
                return;
            }

            RapidDiscoverySavePromptController saveConfigPrompt = new RapidDiscoverySavePromptController();
            RapidDiscoverySavePromptViewModel viewModel = new RapidDiscoverySavePromptViewModel();

            // Yes awaits the whole export, including its own Save As dialog, before closing the
            // prompt. If the user cancels that dialog, SaveConfiguration returns early and the
            // prompt still closes.
            viewModel.YesButton.SetCommand(async (y) =>
            {
                await SaveConfiguration();
                saveConfigPrompt.CloseModal();
            });

            saveConfigPrompt.SetDataContext(viewModel);
            saveConfigPrompt.ShowDialogModal();
        }

        public RapidDiscoveryServerSelectViewModel GetViewModel()
        {
            // NoneSelected starts true because the list starts empty. AddServers restores the same
            // four selection flags each time it reloads the list.
            RapidDiscoveryServerSelectViewModel viewModel = new RapidDiscoveryServerSelectViewModel()
            {
                NoServersText = Strings.GetString(StringIndex.NoServersHeading),
                ServersExist = new NotifyObject<bool>(),
                AllSelected = new NotifyObject<bool>(),
                PartialSelected = new NotifyObject<bool>(),
                NoneSelected = new NotifyObject<bool>() { Value = true },
                AnySelected = new NotifyObject<bool>(),
                TotalTargetsText = Strings.GetString(StringIndex.RapidDiscoveryTotalTargetsText),
                TotalTargets = new NotifyObject<int>()
            };

            viewModel.OsFootNote = Strings.GetString(StringIndex.RapidDiscoveryOsFootNote);
            viewModel.ServersList = new NotifyObject<ObservableCollection<DeviceDisplay>>();
            viewModel.ServersList.Value = new ObservableCollection<DeviceDisplay>();
            viewModel.Header = new ServerDataHeader()
            {
                NameText = Strings.GetString(StringIndex.HeaderName),
                IpAddressText = Strings.GetString(StringIndex.HeaderIpAddressVersion),
                OsText = Strings.GetString(StringIndex.HeaderOs),
                StatusText = Strings.GetString(StringIndex.HeaderStatus)
            };

            // Order matters. SetToolBarButtons reads ServersExist, which the initializer above has
            // already created. SetFilterProps creates FilterViewModel, which AddServers later
            // writes status choices into.
            SetToolBarButtons(viewModel);
            SetServerListButtons(viewModel);
            SetProgressProps(viewModel);
            SetFilterProps(viewModel);

            ButtonObject backButton = new ButtonObject();
            backButton.Text = Strings.GetString(StringIndex.Back);
            // Back first offers to save the current devices, then navigates. Like most commands
            // here, it is disabled while viewModel.IsInAction is true.
            backButton.SetCommand(x => { PromptForSaveConfig(); _controller.GoBack(); }, x => !viewModel.IsInAction);
            backButton.IsDisabled.Value = false;

            ButtonObject saveConfigurationButton = new ButtonObject();
            saveConfigurationButton.Text = Strings.GetString(StringIndex.RapidDiscoverySaveConfigurationButton);
            saveConfigurationButton.SetCommand(async x => await SaveConfiguration(), x => !viewModel.IsInAction);
            // Save and Excel start disabled. AddServers enables both once a device list has been
            // loaded.
            saveConfigurationButton.IsDisabled.Value = true;

            ButtonObject generateExcelReportButton = new ButtonObject();
            generateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.RapidDiscoveryGenerateExcelButton);
            generateExcelReportButton.SetCommand(x => { GenerateExcel(viewModel); }, x => !viewModel.IsInAction);
            generateExcelReportButton.IsDisabled.Value = true;

            viewModel.BackButton = backButton;
            viewModel.SaveConfigurationButton = saveConfigurationButton;
            viewModel.GenerateExcelReportButton = generateExcelReportButton;

            viewModel.NoFilterResultsParagraphOneText = Strings.GetString(StringIndex.NoServerFilterResultsParagraphOne);
            viewModel.NoFilterResultsParagraphTwoText = Strings.GetString(StringIndex.NoServerFilterResultsParagraphTwo);

            // Each sort command passes its column key and a value selector. SortColumnBy uses the
            // key to decide whether the click repeats the current column or starts a new one.
            viewModel.SortHostName.SetCommand(x => SortColumnBy(viewModel, SortColumn.HostName, (o) => o.HostName.Value));
            viewModel.SortIpAddress.SetCommand(x => SortColumnBy(viewModel, SortColumn.IpAddress, (o) => o.IpAddressVersion));
            viewModel.SortOs.SetCommand(x => SortColumnBy(viewModel, SortColumn.Os, (o) => o.OperatingSystemName.Value));
            viewModel.SortStatus.SetCommand(x => SortColumnBy(viewModel, SortColumn.Status, (o) => o.StatusText.Value));

            // Kept so that PromptForSaveConfig can check ServersExist when the Back button is
            // used.
            _viewModel = viewModel;

            return viewModel;
        }

        private void SetToolBarButtons(RapidDiscoveryServerSelectViewModel viewModel)
        {
            // A Progress<T> posts ProgressChanged to the SynchronizationContext that is current
            // when it is constructed. Building it here, outside the import task, ties progress-bar
            // updates for every import started from this page to that context.
            Progress<IProgressDetails> progress = new Progress<IProgressDetails>();
            progress.ProgressChanged += (s, e) =>
            {
                ProgressBarUpdate(e, viewModel);
            };

            ButtonObject ipScanButton = new ButtonObject();
            ipScanButton.Text = "Network Scan";
            ipScanButton.SetCommand(x => ProcessIpRangeScan(viewModel), x => !viewModel.IsInAction);

            ButtonObject searchActiveDirectoryButton = new ButtonObject();
            searchActiveDirectoryButton.Text = Strings.GetString(StringIndex.ActiveDirectoryScan);
            searchActiveDirectoryButton.SetCommand(x => ProcessActiveDirectoryScan(viewModel), x => !viewModel.IsInAction);

            ButtonObject importConfigurationButton = new ButtonObject();
            importConfigurationButton.Text = Strings.GetString(StringIndex.ImportConfiguration);
            importConfigurationButton.SetCommand(x =>
            {
                // Clears the folder list held in the settings before each import. The
                // null-conditional operators skip this when the settings or the list is missing.
                AppRunner.Settings?.FolderList?.Clear();
                string appFolder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

                // FirstOrDefault yields null when the dialog returns no path, and the check below
                // treats that as a cancel.
                string selectedFile = UtilityHelper.OpenFileDialog(false, new List<string> { "json" }, appFolder).FirstOrDefault();

                if (selectedFile == null)
                {
                    return;
                }

                // Stored on the view model because CancelScan cancels
                // viewModel.ProgressCancelToken, so the Cancel button reaches this import.
                CancellationTokenSource cancellationToken = new CancellationTokenSource();
                viewModel.ProgressCancelToken = cancellationToken;

                // The import and the list rebuild run off the UI thread. Only the cursor changes
                // and the error dialog are marshalled back through AppRunner.Invoke.
                Task.Run(async () =>
                {
                    viewModel.IsImporting.Value = true;
                    viewModel.ScanningText.Value = Strings.GetString(StringIndex.ImportingDevices);
                    viewModel.Progress.Value = 0;

                    try
                    {
                        AppRunner.Invoke(() => { WaitCursor.DisplayWaitCursor(); });
                        await _orchestrator.ImportDevices(selectedFile, progress, cancellationToken.Token);
                        // An import replaces the device set, so any earlier filter no longer
                        // applies. The filter is dropped and its count is zeroed before the
                        // reload, so the full imported list is shown.
                        CurrentFilter = null;
                        viewModel.FilterCount.Value = 0;
                        AddServers(viewModel, CancellationToken.None);
                        AppRunner.Invoke(() => { WaitCursor.DisplayDefaultCursor(); });
                    }
                    catch (Exception ex)
                    {
                        AppRunner.Invoke(() =>
                        {
                            WaitCursor.DisplayDefaultCursor();
                            string title = Strings.GetString(StringIndex.ErrorDefaultTitle);
                            Exception friendlyException = AppRunner.UserFriendlyException(ex);
                            AppRunner.DisplayErrorMessage(title, friendlyException.Message, false, false, ex);
                        });
                    }
                    finally
                    {
                        // The finally block runs on success, failure and cancel. It clears the
                        // importing flag and any ScanCancelling flag set by Cancel, then makes
                        // commands re-check CanExecute.
                        viewModel.IsImporting.Value = false;
                        viewModel.ScanCancelling = false;
                        UiButtonRefresh();
                    }
                });
            }, x => !viewModel.IsInAction);
            importConfigurationButton.IsDisabled.Value = false;

            ButtonObject credentialManagerButton = new ButtonObject();
            credentialManagerButton.Text = Strings.GetString(StringIndex.CredentialManager);
            credentialManagerButton.SetCommand(x => RunCredentialManager(viewModel, CredentialManagerSource.CredentialManagerButton), x => !viewModel.IsInAction);

            ButtonObject filterButton = new ButtonObject();
            filterButton.Text = Strings.GetString(StringIndex.Filter);
            filterButton.SetCommand(x =>
            {
                SetDefaultButton(true);
                OpenFilter(viewModel);
            },
            x => !viewModel.IsInAction);
            // Reflects ServersExist when the page is built, which is false from GetViewModel.
            // AddServers enables the button after the first load.
            filterButton.IsDisabled.Value = !viewModel.ServersExist.Value;

            viewModel.IpRangeScanButton = ipScanButton;
            viewModel.SearchActiveDirectoryButton = searchActiveDirectoryButton;
            viewModel.ImportConfigurationButton = importConfigurationButton;
            viewModel.CredentialManagerButton = credentialManagerButton;
            viewModel.FilterButton = filterButton;
        }

        /// <summary>
        /// Chooses which button the Enter key triggers. Apply is the default while the filter panel
        /// is open, and the two Excel spinner buttons are the default otherwise.
        /// </summary>
        private void SetDefaultButton(bool filterOpen)
        {
            _RapidDiscoveryServerSelectControl panel = _controller.GetPanel();
            panel.GenerateExcelButtonSpinnerOne.IsDefault = !filterOpen;
            panel.GenerateExcelButtonSpinnerTwo.IsDefault = !filterOpen;
            panel.FilterApply.IsDefault = filterOpen;
        }

        private void SetServerListButtons(RapidDiscoveryServerSelectViewModel viewModel)
        {
            ButtonObject selectAllButton = new ButtonObject();
            selectAllButton.Text = Strings.GetString(StringIndex.SelectAll);
            selectAllButton.IsDisabled.Value = false;

            ButtonObject removeSelectedButton = new ButtonObject();
            removeSelectedButton.Text = Strings.GetString(StringIndex.Remove);
            // Only opens a confirmation modal. The actual removal happens in RemoveServers,
            // through the modal's Remove button.
            removeSelectedButton.SetCommand(x => ProcessRemoveServers(viewModel), x => !viewModel.IsInAction);
            removeSelectedButton.IsDisabled.Value = false;

            ButtonObject wmiScanButton = new ButtonObject();
            wmiScanButton.Text = Strings.GetString(StringIndex.WmiScanSelected);
            // The WMI and SSH scans both start in the credential manager. The source value tells
            // RunCredentialManager which scan to run once the user confirms.
            wmiScanButton.SetCommand(x => RunCredentialManager(viewModel, CredentialManagerSource.WmiButton), x => !viewModel.IsInAction);
            wmiScanButton.IsDisabled.Value = false;

            ButtonObject sshScanButton = new ButtonObject();
            sshScanButton.Text = Strings.GetString(StringIndex.SshScanSelected);
            sshScanButton.SetCommand(x => RunCredentialManager(viewModel, CredentialManagerSource.SshButton), x => !viewModel.IsInAction);
            sshScanButton.IsDisabled.Value = false;

            viewModel.SelectAllButton = selectAllButton;
            viewModel.RemoveSelectedButton = removeSelectedButton;
            viewModel.WmiScanButton = wmiScanButton;
            viewModel.SshScanButton = sshScanButton;
        }

        private void SetProgressProps(RapidDiscoveryServerSelectViewModel viewModel)
        {
            // Gives CancelScan a token source before any work starts. Imports and credential scans
            // replace it with a fresh one each time.
            viewModel.ProgressCancelToken = new CancellationTokenSource();
            // Cancel marks ScanCancelling first, which disables Cancel itself through its
            // CanExecute. The scan or import task clears that flag when it ends. After a cancel,
            // the scan resets the wait cursor in its summary callback or in its error handler.
            viewModel.CancelScan.SetCommand(x => { viewModel.ScanCancelling = true; viewModel.ProgressCancelToken.Cancel(); WaitCursor.DisplayWaitCursor(); }, x => !viewModel.ScanCancelling);
            viewModel.CancelScan.Text = Strings.GetString(StringIndex.Cancel);
        }

        /// <summary>
        /// Builds the filter panel's model once per GetViewModel. The closures below capture
        /// filterModel, which is the same object stored in viewModel.FilterViewModel, so
        /// LoadFilterInfo and RemoveFilter edit this instance.
        /// </summary>
        private void SetFilterProps(RapidDiscoveryServerSelectViewModel viewModel)
        {
            RapidDiscoveryFilterViewModel filterModel = new RapidDiscoveryFilterViewModel();

            ButtonObject cancelButton = new ButtonObject();
            cancelButton.Text = Strings.GetString(StringIndex.Cancel);
            // Cancel leaves CurrentFilter untouched. Unapplied edits are dropped because
            // LoadFilterInfo rebuilds the rows from CurrentFilter on the next open. Cancel
            // re-enables the Filter button that OpenFilter disabled.
            cancelButton.SetCommand(x => { SetDefaultButton(false); viewModel.ShowFilterOptions.Value = false; viewModel.FilterButton.IsDisabled.Value = false; });

            ButtonObject applyButton = new ButtonObject();
            applyButton.Text = Strings.GetString(StringIndex.Apply);
            // CanExecute disables Apply while any non-status row has blank or whitespace text. For
            // example, a HostName row holding only spaces disables it, while a Status row never
            // does. With no rows Apply stays enabled, and applying then stores a filter with zero
            // conditions and sets FilterCount to 0.
            applyButton.SetCommand(x =>
            {
                SetDefaultButton(false);
                if (CurrentFilter == null)
                {
                    CurrentFilter = new RapidDiscoveryFilter();
                }

                CurrentFilter.Operand = filterModel.OperandSelected.Value.Value;
                // Select is deferred, so Conditions is rebuilt from the row objects in this
                // collection every time it is enumerated: by the Count below, by AddServers and by
                // LoadFilterInfo. Status rows take their condition and value from the status
                // combos, with a null value if no status is chosen. Other fields take them from
                // the text condition combo and the text box.
                CurrentFilter.Conditions = filterModel.Filters.Value.Select(s => new RapidDiscoveryFilterCondition
                {
                    Field = s.FieldSelected.Value.Value,
                    Condition = s.FieldSelected.Value.Value == RapidDiscoveryFilterField.Status ? s.StatusConditionSelected.Value.Value : s.ConditionSelected.Value.Value,
                    Value = s.FieldSelected.Value.Value == RapidDiscoveryFilterField.Status ? s.StatusSelected.Value?.Value : s.TextSelected.Value
                });

                // Filtering and reloading run in the background, and the panel closes only after
                // the list is rebuilt. The Filter button is re-enabled by AddServers, not here.
                Task.Run(() =>
                {
                    AddServers(viewModel, CancellationToken.None, CurrentFilter);
                    viewModel.ShowFilterOptions.Value = false;
                });

                // Set on the calling thread right away, so the count can update before the
                // background reload has finished.
                viewModel.FilterCount.Value = CurrentFilter.Conditions.Count();
            }, x => !filterModel.Filters.Value.Any(a => a.FieldSelected.Value.Value != RapidDiscoveryFilterField.Status && string.IsNullOrWhiteSpace(a.TextSelected.Value))
                    || !filterModel.Filters.Value.Any());

            ButtonObject addFilterButton = new ButtonObject();
            addFilterButton.Text = Strings.GetString(StringIndex.AddFilter);
            addFilterButton.SetCommand(x =>
            {
                // A new row preselects the first entry of each combo. StatusValues is filled only
                // by AddServers from the orchestrator's valid statuses.
                Filters myFilter = new Filters(filterModel.FieldValues.FirstOrDefault(), filterModel.ConditionValues.FirstOrDefault(), filterModel.StatusConditionValues.FirstOrDefault(), filterModel.StatusValues.FirstOrDefault());
                ButtonObject removeButton = new ButtonObject();
                // Each remove button captures its own row instance, so it removes exactly that row
                // even after other rows have been added or removed.
                removeButton.SetCommand(r => RemoveFilter(viewModel, myFilter));
                myFilter.RemoveFilterButton = removeButton;
                myFilter.TextSelected.Value = "";

                filterModel.Filters.Value.Add(myFilter);
            });

            filterModel.CancelButton = cancelButton;
            filterModel.ApplyButton = applyButton;
            filterModel.AddFilterButton = addFilterButton;

            filterModel.NoFiltersText = Strings.GetString(StringIndex.NoFilters);

            // The field and condition combos list every enum value, labelled through GetString.
            // Operands are labelled with the enum name via ToString. Status rows are limited to
            // Equals and NotEquals.
            var fieldValues = System.Enum.GetValues(typeof(RapidDiscoveryFilterField)).Cast<RapidDiscoveryFilterField>().Select(s => new ComboBoxItemObject<RapidDiscoveryFilterField>(s.GetString(), s));
            filterModel.FieldValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterField>>(fieldValues);
            var conditionValues = System.Enum.GetValues(typeof(RapidDiscoveryCondition)).Cast<RapidDiscoveryCondition>().Select(s => new ComboBoxItemObject<RapidDiscoveryCondition>(s.GetString(), s));
            filterModel.ConditionValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>>(conditionValues);
            var statusConditionValues = new List<RapidDiscoveryCondition>() { RapidDiscoveryCondition.Equals, RapidDiscoveryCondition.NotEquals }.Select(s => new ComboBoxItemObject<RapidDiscoveryCondition>(s.GetString(), s));
            filterModel.StatusConditionValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryCondition>>(statusConditionValues);
            var operandValues = System.Enum.GetValues(typeof(RapidDiscoveryFilterLogicalOperand)).Cast<RapidDiscoveryFilterLogicalOperand>().Select(s => new ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>(s.ToString(), s));
            filterModel.OperandValues = new ObservableCollection<ComboBoxItemObject<RapidDiscoveryFilterLogicalOperand>>(operandValues);

            viewModel.FilterViewModel = filterModel;
        }

        /// <summary>
        /// The Filter button stays disabled while the panel is open. Cancel re-enables it directly,
        /// and Apply re-enables it through AddServers.
        /// </summary>
        private void OpenFilter(RapidDiscoveryServerSelectViewModel viewModel)
        {
            viewModel.ShowFilterOptions.Value = true;
            viewModel.FilterButton.IsDisabled.Value = true;
            LoadFilterInfo(viewModel);
        }

        private void LoadFilterInfo(RapidDiscoveryServerSelectViewModel viewModel)
        {
            // Each open discards whatever rows were shown before and rebuilds them from
            // CurrentFilter.
            RapidDiscoveryFilterViewModel filterModel = viewModel.FilterViewModel == null ? new RapidDiscoveryFilterViewModel() : viewModel.FilterViewModel;
            filterModel.Filters.Value = new ObservableCollection<Filters>();

            if (CurrentFilter != null)
            {
                filterModel.OperandSelected.Value = filterModel.OperandValues.FirstOrDefault(f => f.Value == CurrentFilter.Operand);

                foreach (RapidDiscoveryFilterCondition filter in CurrentFilter.Conditions)
                {
                    bool IsStatus = filter.Field == RapidDiscoveryFilterField.Status;
                    // For a status condition, the status combos get the stored condition and
                    // value, and the text condition combo gets its first entry. Other fields get
                    // the reverse, so both combos have a selection if the user switches the field.
                    // For example, stored {Field=Status, Condition=NotEquals} selects NotEquals in
                    // the status-condition combo. A stored value that is missing from the current
                    // lists yields null.
                    Filters myFilter = new Filters(filterModel.FieldValues.FirstOrDefault(f => f.Value == filter.Field),
                        IsStatus ? filterModel.ConditionValues.FirstOrDefault() : filterModel.ConditionValues.FirstOrDefault(f => f.Value == filter.Condition),
                        IsStatus ? filterModel.StatusConditionValues.FirstOrDefault(f => f.Value == filter.Condition) : filterModel.StatusConditionValues.FirstOrDefault(),
                        IsStatus ? filterModel.StatusValues.FirstOrDefault(f => f.Value == filter.Value) : filterModel.StatusValues.FirstOrDefault());

                    ButtonObject removeButton = new ButtonObject();
                    removeButton.SetCommand(x => RemoveFilter(viewModel, myFilter));
                    myFilter.RemoveFilterButton = removeButton;
                    myFilter.TextSelected.Value = IsStatus ? "" : filter.Value;
                    filterModel.Filters.Value.Add(myFilter);
                }
            }
            else
            {
                // With no filter applied, the panel opens empty with the first operand selected.
                filterModel.OperandSelected.Value = filterModel.OperandValues.FirstOrDefault();
            }
        }

        private void RemoveFilter(RapidDiscoveryServerSelectViewModel viewModel, Filters filter)
        {
            viewModel.FilterViewModel.Filters.Value.Remove(filter);
            // Forces the ListBox to redraw its items after the row has been taken out of the bound
            // collection.
            _controller.Panel.FilterListBox.Items.Refresh();
        }

        /// <summary>
        /// The Save As dialog suggests devices.json, or the next free name such as "devices
        /// (1).json". The export runs in the background. Success and failure messages are both
        /// marshalled to the UI, and exceptions never reach the caller.
        /// </summary>
        private async Task SaveConfiguration()
        {
            string appFolder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            FileInfo fileInfo = SaveAsPrompt("JSON Files (*.json)|*.json", appFolder, "devices", ".json");

            if (fileInfo == null)
            {
                return;
            }

            await Task.Run(async () =>
            {
                try
                {
                    await _orchestrator.ExportDevices(fileInfo.FullName);

                    string title = Strings.GetString(StringIndex.SaveLocationSaveMessageHeader);
                    string body = Strings.GetString(StringIndex.SaveLocationSaveMessageBody);

                    AppRunner.Invoke(() =>
                    {
                        GenericMessageController success = new GenericMessageController(MessageType.Information, title, body);
                        success.ShowDialogModal();
                    });
                }
                catch (Exception ex)
                {
                    string title = Strings.GetString(StringIndex.ErrorDefaultTitle);

                    AppRunner.Invoke(() =>
                    {
                        Exception friendlyException = AppRunner.UserFriendlyException(ex);
                        AppRunner.DisplayErrorMessage(title, friendlyException.Message, false, false, ex);
                    });
                }
            });
        }

        /// <summary>
        /// The confirmation shows how many rows are selected. Nothing is removed unless the user
        /// confirms in the modal.
        /// </summary>
        private void ProcessRemoveServers(RapidDiscoveryServerSelectViewModel viewModel)
        {
            ButtonObject removeButton = new ButtonObject();
            removeButton.SetCommand(x => RemoveServers(viewModel));
            RapidDiscoveryRemoveViewModel removeViewModel = new RapidDiscoveryRemoveViewModel()
            {
                RemoveButton = removeButton,
                ServerCount = viewModel.ServersList.Value.Count(c => c.Selected.Value)
            };
            RapidDiscoveryRemoveController removeController = new RapidDiscoveryRemoveController(removeViewModel);
            removeController.OpenModal();
        }

        private void RemoveServers(RapidDiscoveryServerSelectViewModel viewModel)
        {
            // Runs off the UI thread. The selected ids are taken from the rows as they are at that
            // moment, and the list is then reloaded with the current filter so a filtered view
            // stays filtered.
            Task.Run(() =>
            {
                viewModel.IsRemoving.Value = true;
                AppRunner.Invoke(() => { WaitCursor.DisplayWaitCursor(); });
                IEnumerable<string> selectedDevices = viewModel.ServersList.Value.Where(w => w.Selected.Value).Select(s => s.Id);
                _orchestrator.RemoveDevices(selectedDevices);
                AddServers(viewModel, CancellationToken.None, CurrentFilter);

                // AddServers sets ServersExist to true whenever it gets any non-null list, even an
                // empty one. This check overrides that flag when no device remains, and also drops
                // the filter.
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
        /// Repeating the current column advances the direction via GetNextDirection, while a new
        /// column starts at Ascending. When the direction becomes None, the list returns to its
        /// load order through Index. The sorted rows go into a new collection assigned to Value, so
        /// the binding sees the change.
        /// </summary>
        private void SortColumnBy(RapidDiscoveryServerSelectViewModel viewModel, SortColumn sortColumn, Func<DeviceDisplay, object> sortFunc)
        {
            SortDirection direction = viewModel.SortColumn.Value == sortColumn ? viewModel.SortDirection.Value.GetNextDirection() : SortDirection.Ascending;
            IOrderedEnumerable<DeviceDisplay> sortedList = direction == SortDirection.None ? viewModel.ServersList.Value.OrderBy(o => o.Index) : null;

            if (sortedList == null)
            {
                sortedList = direction == SortDirection.Ascending ? 
                    viewModel.ServersList.Value.OrderBy(o => sortFunc(o)) :
                    viewModel.ServersList.Value.OrderByDescending(o => sortFunc(o));
            }

            viewModel.ServersList.Value = new ObservableCollection<DeviceDisplay>(sortedList);
            viewModel.SortDirection.Value= direction;
            viewModel.SortColumn.Value = sortColumn;
        }

        /// <summary>
        /// Shared reload used after imports, scans, filter changes and removals. The filter is
        /// passed to the orchestrator as given, and it is null when the caller has none.
        /// </summary>
        private void AddServers(RapidDiscoveryServerSelectViewModel viewModel, CancellationToken cancellationToken, RapidDiscoveryFilter filter = null)
        {
            IEnumerable<RapidDiscoveryDevice> deviceResponse = _orchestrator.GetDevices(filter);

            // A null response leaves the displayed list and every flag exactly as they were.
            if (deviceResponse == null)
            {
                return;
            }

            // The position i in the orchestrator's result becomes each row's Index, which
            // SortColumnBy uses to restore load order when sorting is cleared.
            IEnumerable<DeviceDisplay> devicesDisplay = deviceResponse.Select((s, i) => new DeviceDisplay(s, i));

            // Cancellation is checked only here. Scans pass their own token, so a cancelled scan
            // leaves the old list in place, while other callers pass CancellationToken.None and
            // always reload.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // The whole list is replaced with new row objects, so earlier selections are gone.
            // That is why the four selection flags below return to their "none selected" state.
            viewModel.ServersList.Value = new ObservableCollection<DeviceDisplay>(devicesDisplay);
            viewModel.ServersExist.Value = true;
            viewModel.FilterButton.IsDisabled.Value = false;
            viewModel.TotalTargets.Value = devicesDisplay.Count();
            viewModel.AllSelected.Value = false;
            viewModel.PartialSelected.Value = false;
            viewModel.NoneSelected.Value = true;
            viewModel.AnySelected.Value = false;

            viewModel.GenerateExcelReportButton.IsDisabled.Value = false;
            viewModel.SaveConfigurationButton.IsDisabled.Value = false;

            // New rows arrive in orchestrator order, so any column sort indicator is cleared to
            // match.
            viewModel.SortColumn.Value = SortColumn.None;
            viewModel.SortDirection.Value = SortDirection.None;

            // Status filter choices are refreshed from the orchestrator on every reload. The
            // status text serves as both the label and the value.
            var statusValues = _orchestrator.GetValidStatuses().Select(s => new ComboBoxItemObject<string>(s.ToString(), s));
            viewModel.FilterViewModel.StatusValues = new ObservableCollection<ComboBoxItemObject<string>>(statusValues);
        }

        private void GenerateExcel(RapidDiscoveryServerSelectViewModel viewModel)
        {
            // Ignores the request while a report is being generated or a credential scan is
            // running.
            if (viewModel.IsProcessing.Value || viewModel.IsScanning.Value)
            {
                return;
            }

            FileInfo fileInfo = GetSaveLocation();

            if (fileInfo == null)
            {
                return;
            }

            // Set only after a file is chosen, so cancelling the dialog leaves the button
            // unchanged.
            viewModel.IsProcessing.Value = true;

            viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.Working);

            WaitCursor.DisplayWaitCursor();

            Progress<IProgressDetails> progress = new Progress<IProgressDetails>();
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();

            // The save-to-Excel configuration takes the folder and the file name separately.
            string name = fileInfo.Name;
            string path = fileInfo.DirectoryName;

            Task.Run(async () =>
            {
                try
                {
                    var saveToExcelModel = new SaveToExcelConfig
                    {
                        AssetType = "RapidDiscovery",
                        Path = path,
                        Filename = name
                    };

                    // The session first builds a consumer for the Excel configuration, and Commit
                    // then pushes the orchestrator's devices through it. Both calls use the same
                    // progress object and token.
                    IManifestConsumer phase3Consumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync(
                        saveToExcelModel,
                        progress,
                        cancelTokenSource.Token
                    );

                    await _orchestrator.Commit(phase3Consumer, progress, cancelTokenSource.Token);

                    // Records the written workbook path in the state manager under the ExcelPath
                    // success key.
                    _stateManager.Add(SuccessKeyHelper.GetKeyString(SuccessKey.ExcelPath), fileInfo.FullName);

                    // Runs on the UI thread. It restores the cursor, shows the result modal with
                    // the file path and puts back the button text that was replaced by "Working".
                    Action finishedOurs = () =>
                    {
                        WaitCursor.DisplayDefaultCursor();
                        var exeResultOptics = new SeltaRio.Controllers.Modals.Generic.ResultModalController(new SeltaRio.Models.ViewModels.Modals.Generic.ResultModalModel()
                        {
                            FilePath = fileInfo.FullName
                        });
                        exeResultOptics.OpenModal();
                        viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.RapidDiscoveryGenerateExcelButton);
                    };

                    AppRunner.Invoke(finishedOurs);

                }
                catch (Exception ex)
                {
                    Action faultedOurs = () =>
                    {
                        WaitCursor.DisplayDefaultCursor();
                        string title = Strings.GetString(StringIndex.ErrorDefaultTitle);
                        Exception friendlyException = AppRunner.UserFriendlyException(ex);
                        AppRunner.DisplayErrorMessage(title, friendlyException.Message, false, false, ex);
                        viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.RapidDiscoveryGenerateExcelButton);
                    };

                    AppRunner.Invoke(faultedOurs);
                }

                // Reached after either the success or the failure branch, which releases the guard
                // at the top of this method and re-checks command states.
                viewModel.IsProcessing.Value = false;
                UiButtonRefresh();
            });
        }

        private FileInfo GetSaveLocation()
        {
            string appFolder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            // The default file name includes the local date with no leading zeros, such as
            // GartaTro_3_7_2024.
            string shortDate = DateTime.Now.ToString("M_d_yyyy");

            string defaultFileName = "GartaTro_" + shortDate;

            // The default name carries the local date, and SaveAsPrompt appends " (n)" when a file
            // with that name already exists.
            FileInfo fileInfo = SaveAsPrompt("Excel Files (*.xlsx)|*.xlsx", appFolder, defaultFileName, ".xlsx");
            return fileInfo;
        }

        /// <summary>
        /// When both a default name and an extension are given, it probes the folder for a free
        /// name. For example, if devices.json exists it tries "devices (1).json", then "devices
        /// (2).json", and so on. If either is missing, the file-name box starts blank.
        /// </summary>
        private FileInfo SaveAsPrompt(string filter, string defaultPath = null, string defaultFileName = null, string defaultExtension = null)
        {
            using System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();

            saveDialog.Filter = filter;

            // A null folder falls back to the folder of the running executable.
            defaultPath = defaultPath ?? Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

            saveDialog.InitialDirectory = defaultPath;

            string fileName = string.Empty;

            if (defaultFileName != null && defaultExtension != null)
            {
                string fullPath = Path.Combine(defaultPath, defaultFileName + defaultExtension);
                int attempt = 1;

                while (File.Exists(fullPath))
                {
                    fullPath = Path.Combine(defaultPath, $"{defaultFileName} ({attempt++}){defaultExtension}");
                }

                fileName = Path.GetFileName(fullPath);
            }

            saveDialog.FileName = fileName;

            // Returns whatever path the user confirms, which may differ from the suggestion, or
            // null when the dialog is not closed with OK. The using declaration disposes the
            // dialog when the method exits.
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return new FileInfo(saveDialog.FileName);
            }

            return null;
        }


        private void ProcessIpRangeScan(RapidDiscoveryServerSelectViewModel viewModel)
        {
            RapidDiscoveryScanModalViewModel modalViewModel = new RapidDiscoveryScanModalViewModel();
            modalViewModel.ModalMaxWidth = 718;
            modalViewModel.WindowTitle = "Network Scan";
            modalViewModel.Title = "Network Scan";
            // Prefills the input with the local machine's first IPv4 address as a /24 range, or
            // leaves it empty when there is none.
            modalViewModel.Paragraph = "Provide one or more IP Ranges, DNS network names, hostnames, or individual IP addresses.  Rapid Discovery will issue an ICMP Ping request to each address.  If a range is provided, Rapid Discovery will issue the ping to each address in the range.  Only IPv4 address ranges are supported.  Multiple ranges can be provided separated by either commas or lines.";
            modalViewModel.TextBox = new TextBoxObject
            {
                Title = Strings.GetString(StringIndex.RapidDiscoveryInputIpText),
                Content = GetLocalIpSubNet(),
                Examples = "e.g. 192.168.1.1/24, 192.168.0.0/255.255.0.0, 192.168.0.1-192.168.0.255, somehostname.onmydomain.com",
                Hint = Strings.GetString(StringIndex.RapidDiscoveryInputIpHint),
                AllowMultiLine = { Value = true }
            };

            // Runs when the modal's scan button executes. The optional DNS field must be a literal
            // IP address, because IPAddress.Parse throws a FormatException for any other text.
            Action<ScanCommandModel> scanAction = new Action<ScanCommandModel>(input =>
            {
                IPAddress[] dnsAddresses = null;

                if (!string.IsNullOrWhiteSpace(input.Dns))
                {
                    dnsAddresses = new IPAddress[] { IPAddress.Parse(input.Dns) };
                }

                // Marks the scan as executed so that CreateScanProcessAction reloads the list
                // afterwards. Wait blocks until discovery ends, and a failure surfaces as an
                // AggregateException thrown out of this action, which skips that reload.
                input.DidScanExecute = true;
                _orchestrator.DoNetworkDiscovery(dnsAddresses, input.Input, input.Progress, input.CancellationTokenSource.Token).Wait();
            });

            Action<ScanCommandModel> fullScanAction = CreateScanProcessAction(scanAction, viewModel);
            ProcessScanModal(fullScanAction, modalViewModel);
        }

        /// <summary>
        /// The first attempt uses adOptions as given. If Wait fails with an authentication error,
        /// the user is prompted for credentials once and the call is retried. A blank user name
        /// throws instead. A failing retry propagates, and the credentials stay in adOptions for
        /// the later discovery call.
        /// </summary>
        private void UpdateOuList(ScanCommandModel model, ActiveDirectoryScanOptions adOptions)
        {
            Task<IEnumerable<string>> getOrgKeysTask = null;

            try
            {
                getOrgKeysTask = _orchestrator.GetActiveDirectoryOrganizationalUnits(adOptions, model.Progress, model.CancellationTokenSource.Token);
                getOrgKeysTask.Wait();
            }
            catch (AggregateException ex) when(ex.InnerException is RapidDiscoveryOrchestratorAuthenticationException)
            {
                ICredentialResult ldapCredentials = GetWindowsCredentials();

                if (ldapCredentials == null || string.IsNullOrWhiteSpace(ldapCredentials.Username))
                {
                    throw new RapidDiscoveryOrchestratorAuthenticationException(Strings.GetString(StringIndex.RapidDiscoveryRetryLdapCredsMissing));
                }

                adOptions.Username = ldapCredentials.Username;
                adOptions.Password = ldapCredentials.Password;

                getOrgKeysTask = _orchestrator.GetActiveDirectoryOrganizationalUnits(adOptions, model.Progress, model.CancellationTokenSource.Token);
                getOrgKeysTask.Wait();
            }

            // Every organizational unit starts selected, so scanning without changes covers all of
            // them.
            var ouList = getOrgKeysTask.Result.Select((s, i) => new OuDisplayModel(s, true)).ToList();
            model.OuList = new ObservableCollection<OuDisplayModel>(ouList);
        }

        private void ProcessActiveDirectoryScan(RapidDiscoveryServerSelectViewModel viewModel)
        {
            // The modal is prepared in the background with a wait cursor, and it is then opened on
            // the UI thread through AppRunner.Invoke.
            Task.Run(() =>
            {
                viewModel.IsLoadingAdScan = true;
                AppRunner.Invoke(() => { WaitCursor.DisplayWaitCursor(); });

                RapidDiscoveryScanModalViewModel modalViewModel = new RapidDiscoveryScanModalViewModel();
                modalViewModel.Title = Strings.GetString(StringIndex.RapidDiscoveryActiveDirectorySearchTitle);
                modalViewModel.WindowTitle = "Active Directory Scan";
                modalViewModel.Paragraph = Strings.GetString(StringIndex.RapidDiscoveryActiveDirectorySearchParagraph);
                modalViewModel.TextBox = new TextBoxObject
                {
                    Title = Strings.GetString(StringIndex.RapidDiscoveryActiveDirectorySearchHint),
                    Content = GetDefaultLdap()
                };
                modalViewModel.OuListRequired = true;

                ActiveDirectoryScanOptions adOptions = null;

                // The scan button works in two steps, and adOptions is shared between the clicks.
                // The first click, with OuList still null, connects and loads the organizational
                // units. With more than one unit it stops so the user can choose, and with zero or
                // one it scans straight away.
                Action<ScanCommandModel> scanAction = new Action<ScanCommandModel>(input =>
                {
                    if (input.OuList == null)
                    {
                        adOptions = new ActiveDirectoryScanOptions { AdPath = input.Input };

                        if (!string.IsNullOrWhiteSpace(input.Dns))
                        {
                            adOptions.DnsServers = new IPAddress[] { IPAddress.Parse(input.Dns) };
                        }

                        UpdateOuList(input, adOptions);

                        if (input.OuList != null && input.OuList.Count() > 1)
                        {
                            // Returning with DidScanExecute false stops CreateScanProcessAction
                            // from reloading the server list while the modal waits for the user's
                            // choice.
                            input.DidScanExecute = false;
                            return;
                        }

                        input.UpdateScanPhase(ScanPhase.Scanning);
                        input.UpdateScanButtonText("Scanning...");
                    }

                    // The options are narrowed only when some units are unchecked. For example,
                    // with A, B and C loaded and B cleared, the scan gets [A, C]. With all units
                    // checked, OrganizationalUnits is left unset.
                    if (input.OuList != null
                        && input.OuList.Count(c => !c.Selected.Value) > 0)
                    {
                        adOptions.OrganizationalUnits = input.OuList.Where(w => w.Selected.Value).Select(s => s.Name);
                    }

                    input.DidScanExecute = true;
                    // The units are already known at this point, so discovery is told not to fetch
                    // them again on connect.
                    adOptions.GetOrganizationalUnitsOnConnect = false;

                    _orchestrator.DoActiveDirectoryDiscovery(adOptions, input.Progress, input.CancellationTokenSource.Token).Wait();
                });

                Action<ScanCommandModel> fullScanAction = CreateScanProcessAction(scanAction, viewModel);
                viewModel.IsLoadingAdScan = false;

                AppRunner.Invoke(() =>
                {
                    WaitCursor.DisplayDefaultCursor();
                    ProcessScanModal(fullScanAction, modalViewModel);
                });
            });
        }

        /// <summary>
        /// Shows the Windows credential prompt owned by the most recent scan modal, with no default
        /// user name or password and with the save option hidden.
        /// </summary>
        private ICredentialResult GetWindowsCredentials()
        {
            ICredentialResult ldapCredentials = WinCredentialsUi.PromptForGenericCredentials(
                handle: _ldapModalHandler,
                captionText: Strings.GetString(StringIndex.RapidDiscoveryLdapCredCaption),
                messageText: Strings.GetString(StringIndex.RapidDiscoveryLdapCompactedMessage),
                defaultUserName: null,
                defaultPassword: null,
                credentialSaveOption: CredentialSaveOption.Hide);

            return ldapCredentials;
        }

        private string GetDefaultLdap()
        {
            try
            {
                string domain = Domain.GetCurrentDomain()?.Name;

                if (string.IsNullOrWhiteSpace(domain))
                {
                    return string.Empty;
                }

                string[] parts = domain.Split('.');
                return "LDAP://" + domain + "/" + string.Join(",", parts.Select(r => $"DC={r}"));
            }
            catch (Exception ex)
            {
                //ignored
            }

            return string.Empty;
        }

        public static string GetLocalIpSubNet()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

            if (host != null)
            {
                IPAddress ip = host.AddressList.FirstOrDefault(r => r.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);

                if (ip != null)
                {
                    return ip?.ToString() + "/24";
                }
            }

            return string.Empty;
        }

        private void ProcessScanModal(Action<ScanCommandModel> command, RapidDiscoveryScanModalViewModel modalViewModel)
        {
            ButtonObject scanButton = new ButtonObject();
            // The scan button's command receives a ScanCommandModel from the modal and passes it
            // straight to the composed scan action.
            scanButton.SetCommand<ScanCommandModel, object>(input => command(input));
            scanButton.UpdatableText = new NotifyObject<string>();

            modalViewModel.ScanButton = scanButton;

            RapidDiscoveryScanModalController scanController = new RapidDiscoveryScanModalController(modalViewModel);
            scanController.OpenModal();
            // Captured after OpenModal, so the credential prompt in GetWindowsCredentials is owned
            // by this modal's window.
            _ldapModalHandler = scanController.GetModalHandler();
        }

        /// <summary>
        /// Wraps a discovery action. Only when that action reports that a scan actually ran does
        /// this wrapper clear the filter and reload the list with the scan's own token, so a
        /// cancelled scan leaves the list unchanged.
        /// </summary>
        private Action<ScanCommandModel> CreateScanProcessAction(Action<ScanCommandModel> scanDiscoveryAction, RapidDiscoveryServerSelectViewModel selectServerViewModel)
        {
            return new Action<ScanCommandModel>(input =>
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
        /// The credential manager dialog decides whether a scan runs at all. When RunScan is false,
        /// nothing else happens.
        /// </summary>
        private void RunCredentialManager(RapidDiscoveryServerSelectViewModel viewModel, CredentialManagerSource source)
        {
            RapidDiscoveryCredentialManagerViewModel modalViewModel = new RapidDiscoveryCredentialManagerViewModel();
            RapidDiscoveryCredentialManagerController credentialManager = new RapidDiscoveryCredentialManagerController(modalViewModel, _orchestrator, source);
            credentialManager.ShowDialogModal();

            if (!modalViewModel.RunScan)
            {
                return;
            }

            Task.Run(async () =>
            {
                // A new token source for each scan keeps an earlier cancel from carrying over and
                // lets the Cancel button reach this scan.
                viewModel.ProgressCancelToken = new CancellationTokenSource();
                string scanningText = Strings.GetString(StringIndex.RapidDiscoveryScanText);
                viewModel.ScanningText.Value = string.Format(scanningText, source == CredentialManagerSource.SshButton ? "SSH" : "WMI");

                viewModel.Progress.Value = 0;

                IEnumerable<string> selectedDevices = viewModel.ServersList.Value.Where(w => w.Selected.Value).Select(s => s.Id);
                IEnumerable<Guid> selectedGroups = modalViewModel.GroupSelectViewModel.CredentialGroups.Value.Where(w => w.Selected.Value).Select(s => s.Id);

                // Created inside the background task, so it captures no UI context and
                // ProgressChanged runs on the thread pool.
                Progress<IProgressDetails> progress = new Progress<IProgressDetails>();
                progress.ProgressChanged += (s, e) =>
                {
                    ProgressBarUpdate(e, viewModel);
                };

                viewModel.IsScanning.Value = true;

                try
                {
                    RapidDiscoveryScanResult scanResult = null;

                    if (source == CredentialManagerSource.SshButton)
                    {
                        // DeviceUpdate is called for each device result, so rows change while the
                        // scan is running.
                        scanResult = await _orchestrator.DoSshScan(selectedDevices, selectedGroups, (r) => DeviceUpdate(r, viewModel), progress, viewModel.ProgressCancelToken.Token);
                    }
                    else if (source == CredentialManagerSource.WmiButton)
                    {
                        scanResult = await _orchestrator.DoWmiScan(selectedDevices, selectedGroups, (r) => DeviceUpdate(r, viewModel), progress, viewModel.ProgressCancelToken.Token);
                    }

                    // A source other than SSH or WMI, or a null result from the orchestrator,
                    // leaves scanResult null and ends up in the error handling below.
                    if (scanResult == null)
                    {
                        throw new Exception("Error while processing scan.");
                    }

                    RapidDiscoveryScanSummaryViewModel scanViewModel = new RapidDiscoveryScanSummaryViewModel()
                    {
                        ScanType = source,
                        SuccessCount = scanResult.SuccessResults,
                        FailCount = scanResult.FailedResults
                    };

                    AppRunner.Invoke(() =>
                    {
                        // Cancel showed a wait cursor, so it is reset here before the summary
                        // dialog opens.
                        if (viewModel.ScanCancelling)
                        {
                            WaitCursor.DisplayDefaultCursor();
                        }

                        RapidDiscoveryScanSummaryController summaryController = new RapidDiscoveryScanSummaryController(scanViewModel);
                        summaryController.ShowDialogModal();
                    });
                }
                catch (Exception ex)
                {
                    if (viewModel.ScanCancelling)
                    {
                        AppRunner.Invoke(() => { WaitCursor.DisplayDefaultCursor(); });
                    }

                    // Errors are shown only when no cancel was requested, so exceptions caused by
                    // cancelling a scan produce no dialog.
                    if (!viewModel.ProgressCancelToken.IsCancellationRequested)
                    {
                        AppRunner.Invoke(() =>
                        {
                            string title = Strings.GetString(StringIndex.ErrorDefaultTitle);
                            Exception friendlyException = AppRunner.UserFriendlyException(ex);
                            AppRunner.DisplayErrorMessage(title, friendlyException.Message, false, false, ex);
                            viewModel.GenerateExcelReportButton.UpdatableText.Value = Strings.GetString(StringIndex.RapidDiscoveryGenerateExcelButton);
                        });
                    }
                }

                // Runs after both the success and the failure paths. It clears the cancel and
                // scanning flags, then re-checks command states.
                viewModel.ScanCancelling = false;
                viewModel.IsScanning.Value = false;

                UiButtonRefresh();
            });
        }

        /// <summary>
        /// Raises WPF's CommandManager.RequerySuggested on the UI thread so commands listening to
        /// it re-evaluate CanExecute. Flags changed on background threads do not trigger that by
        /// themselves.
        /// </summary>
        private void UiButtonRefresh()
        {
            AppRunner.Invoke(() =>
            {
                CommandManager.InvalidateRequerySuggested();
            });
        }

        /// <summary>
        /// Matches the scan result to a displayed row by Id, and ignores ids that are not shown,
        /// for example when they are outside the current filter.
        /// </summary>
        private void DeviceUpdate(RapidDiscoveryDevice device, RapidDiscoveryServerSelectViewModel viewModel)
        {
            DeviceDisplay uiDevice = viewModel.ServersList.Value.FirstOrDefault(f => f.Id == device.Id);

            if (uiDevice == null)
            {
                return;
            }

            // A device deleted during the scan is removed from the bound collection on the UI
            // thread, and the target total is recounted. Any other status updates the existing row
            // in place.
            if (device.Status.Status == RapidDiscoveryScanStatus.ScanDeleted)
            {
                AppRunner.Invoke(() => { viewModel.ServersList.Value.Remove(uiDevice); });
                viewModel.TotalTargets.Value = viewModel.ServersList.Value.Count();
            }
            else
            {
                uiDevice.UpdateDevice(device);
            }
        }

        /// <summary>
        /// Copies the reported percentage into the bound progress value.
        /// </summary>
        private void ProgressBarUpdate(IProgressDetails progress, RapidDiscoveryServerSelectViewModel viewModel)
        {
            viewModel.Progress.Value = progress.ProgressPercentage;
        }
    }
}
