/*
 * Builds and drives a modal that manages credential groups through four sub-views (empty, manager,
 * selector and editor), switching between them by setting Mode on one shared view model. The
 * Source given at construction picks the starting view. RapidDiscovery opens the group manager,
 * while WmiButton and SshButton open the group selector, whose Scan button sets RunScan before
 * closing. GetViewModel must run before any button command, because it creates the sub-view models
 * that the load methods and commands read. Group data is read and written through
 * ICredentialGroupsManager. The PromptingForCreds flag disables Quit, Back, Add and Confirm while
 * the credential prompt is open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryCredentialManagerService : BaseModalService<RapidDiscoveryCredentialManagerController, RapidDiscoveryCredentialManagerViewModel>
    {
        /// <summary>
        /// Store for credential groups: every group and credential read, create, rename, add and
        /// remove in this class goes through it.
        /// </summary>
        private readonly ICredentialGroupsManager _credentialGroupsManager;
        
        /// <summary>
        /// Passes a null view model so the other constructor creates a fresh one.
        /// </summary>
        public RapidDiscoveryCredentialManagerService(RapidDiscoveryCredentialManagerController controller, ICredentialGroupsManager credentialGroupsManager, CredentialManagerSource source)
            : this(null, controller, credentialGroupsManager, source)
        {
            
        }

        /// <summary>
        /// A view model passed in is reused as is, with only Source overwritten; Source later
        /// decides the first view and the selector's wording.
        /// </summary>
        public RapidDiscoveryCredentialManagerService(RapidDiscoveryCredentialManagerViewModel viewModel, RapidDiscoveryCredentialManagerController controller, ICredentialGroupsManager credentialGroupsManager, CredentialManagerSource source)
        {
            _controller = controller;
            _credentialGroupsManager = credentialGroupsManager;
            _viewModel = viewModel ?? new RapidDiscoveryCredentialManagerViewModel();
            _viewModel.Source = source;
        }

        public RapidDiscoveryCredentialManagerViewModel GetViewModel()
        {
            _viewModel.Title.Value = Strings.GetString(Strings.StringIndex.Heading_RapidDiscovery_RunCredentialManager);

            _viewModel.QuitButton.Name = "Quit";
            _viewModel.QuitButton.SetCommand(x => { _controller.CloseModal(); }, x => !_viewModel.PromptingForCreds);

            // Order matters: the manager and selector setters may load group info at once, and
            // those loads read GroupManagerEmptyViewModel's stage name, so the empty view must
            // exist first.
            SetGroupManagerEmptyViewModel(_viewModel);
            SetGroupManagerViewModel(_viewModel);
            SetGroupSelectViewModel(_viewModel);
            SetGroupEditorViewModel(_viewModel);

            return _viewModel;
        }

        private void SetGroupManagerEmptyViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var manager = new RapidDiscoveryCredentialGroupManagerEmptyViewModel();
            manager.DescriptionParagraph = Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_Empty_Description);
            manager.CreateGroupButton.Text = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager_CreateGroup);
            // Guid.Empty tells LoadCredentialGroup to start a new group rather than edit an
            // existing one.
            manager.CreateGroupButton.SetCommand(x => { LoadCredentialGroup(viewModel, Guid.Empty); });
         
            viewModel.GroupManagerEmptyViewModel = manager;
        }

        private void SetGroupManagerViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var manager = new RapidDiscoveryCredentialGroupManagerViewModel();
            manager.DescriptionParagraph = Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_Manager_Description);
            
            manager.CancelButton.Text = Strings.GetString(Strings.StringIndex.Button_Cancel);
            // With a RapidDiscovery source the manager is the first view, so Cancel closes the
            // modal; otherwise the manager was opened from the selector, so Cancel reloads and
            // returns to the selector.
            manager.CancelButton.SetCommand(x =>
            {
                if(viewModel.Source == CredentialManagerSource.RapidDiscovery)
                    _controller.CloseModal();
                else
                {
                    LoadGroupSelectGroupInfo(viewModel);
                }
            });
            
            manager.CreateGroupButton.Text = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager_CreateNewGroup);
            manager.CreateGroupButton.SetCommand(x => { LoadCredentialGroup(viewModel, Guid.Empty); });

            viewModel.GroupManagerViewModel = manager;

            // Only the RapidDiscovery source starts in the manager; the button sources load the
            // selector instead.
            if (viewModel.Source == CredentialManagerSource.RapidDiscovery) LoadGroupManagerGroupInfo(viewModel);
        }

        private void SetGroupSelectViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var manager = new RapidDiscoveryCredentialGroupSelectorViewModel();
            string descriptionStringFormat = Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_Selector_Description);
            // The description format gets the WMI login heading for WmiButton and the SSH heading
            // for any other source.
            manager.DescriptionParagraph.Value = string.Format(descriptionStringFormat, viewModel.Source == CredentialManagerSource.WmiButton
                                                                                            ? Strings.GetString(Strings.StringIndex.Heading_Login_Wmi)
                                                                                            : Strings.GetString(Strings.StringIndex.Heading_Login_Ssh));
            manager.CredentialManagerButton.Text = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager);
            manager.CredentialManagerButton.SetCommand(x => { LoadGroupManagerGroupInfo(viewModel); });
       
            manager.ScanButton.Text = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_Scan);
            // Scan is enabled only when at least one group row is selected; with a null list the
            // comparison is null > 0, which is false, so Scan stays disabled.
            manager.ScanButton.SetCommand(x =>
            {
                viewModel.RunScan = true;
                _controller.CloseModal();
            }, x => manager.CredentialGroups.Value?.Count(c => c.Selected.Value) > 0);

            viewModel.GroupSelectViewModel = manager;

            // Only the WMI and SSH sources start in the selector.
            if (viewModel.Source == CredentialManagerSource.WmiButton || viewModel.Source == CredentialManagerSource.SshButton) LoadGroupSelectGroupInfo(viewModel);
        }

        private void SetGroupEditorViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var groupEditor = new RapidDiscoveryCredentialGroupEditorViewModel();
            groupEditor.GroupNameTextBox.Title = Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_Editor_GroupName);
            groupEditor.CredentialsHeaderLabel = Strings.GetString(Strings.StringIndex.Heading_LoginCredentials);

            groupEditor.AddCredentialButton.SetCommand(x => { AddCredential(viewModel); }, x => !viewModel.PromptingForCreds);
            groupEditor.AddCredentialButton.Text = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_AddLogin);

            groupEditor.BackButton.SetCommand(x => { LoadGroupManagerGroupInfo(viewModel); }, x => !viewModel.PromptingForCreds);
            groupEditor.BackButton.Text = Strings.GetString(Strings.StringIndex.Button_Back);

            // Saves the editor: renames the group when the text box differs from its name
            // (ignoring case), stores each row marked Added as a new credential in the group, and
            // in edit mode deletes rows marked Removed; in create mode Removed rows are skipped.
            // It then returns to the manager. Confirm is enabled only when no prompt is open and
            // the name is not empty; in create mode it also needs at least one row that is not
            // Removed, while edit mode may save with none.
            groupEditor.ConfirmButton.SetCommand(async x =>
            {
                var group = groupEditor.Group;
                foreach (Credentials cred in groupEditor.Credentials.Value)
                {
                    var name = viewModel.GroupEditorViewModel.GroupNameTextBox.Content;
                    if (name.Equals(group.Name, StringComparison.OrdinalIgnoreCase) == false)
                    {
                        await _credentialGroupsManager.RenameCredentialGroup(group.Id, name);
                    }
                    if (cred.State.Value == CredentialState.Added)
                    {
                        var credential = await _credentialGroupsManager.MakeCredential(cred.UserName, cred.Password);
                        await _credentialGroupsManager.AddCredentialToCredentialGroup(group.Id, credential);
                    }
                    else if (viewModel.Mode.Value == CredentialManagerMode.EditGroup && cred.State.Value == CredentialState.Removed)
                    {
                        await _credentialGroupsManager.RemoveCredentialFromCredentialGroup(group.Id, cred.Id);
                    }
                }
                // The group object itself is renamed after the loop, so a group with no credential
                // rows still gets its new name.
                await group.Rename(groupEditor.GroupNameTextBox.Content);
                LoadGroupManagerGroupInfo(viewModel);
            }, x => (viewModel.Mode.Value != CredentialManagerMode.CreateGroup || groupEditor.Credentials.Value.Any(w => w.State.Value != CredentialState.Removed))
                     && !viewModel.PromptingForCreds && viewModel.GroupEditorViewModel.GroupNameTextBox.HasContent.Value);
            viewModel.GroupEditorViewModel = groupEditor;
        }
        
        /// <summary>
        /// Fetches the group ids and names and, when there are any, rebuilds the manager list with
        /// one row per group, each row opening the editor for its own id. With zero groups the list
        /// is left untouched and Mode becomes NoGroups, so the empty view is shown instead.
        /// </summary>
        private void LoadGroupManagerGroupInfo(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            viewModel.Title.Value = Strings.GetString(Strings.StringIndex.Heading_RapidDiscovery_RunCredentialManager);
            IDictionary<Guid, string> credentialGroups = _credentialGroupsManager.GetCredentialGroupIds().Result;
            if (credentialGroups.Count > 0)
            {
                var sorted = credentialGroups.Select(s => new CredentialGroupEdit(s, x => { LoadCredentialGroup(viewModel, s.Key); }));
                viewModel.GroupManagerViewModel.CredentialGroups.Value = new System.Collections.ObjectModel.ObservableCollection<CredentialGroupEdit>(sorted);
            }
            
            viewModel.Mode.Value = credentialGroups.Any() ? CredentialManagerMode.GroupManager : CredentialManagerMode.NoGroups;
            
            // The first load stores the shown view's stage name as WindowTitle; later loads enter
            // a telemetry context stage with that name instead. For example, a first load with no
            // groups sets WindowTitle to the empty view's name, and returning from the editor with
            // two groups enters the manager's stage.
            if (string.IsNullOrWhiteSpace(viewModel.WindowTitle))
            {
                if (viewModel.Mode.Value == CredentialManagerMode.NoGroups)
                    viewModel.WindowTitle = viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName;
                else if (viewModel.Mode.Value == CredentialManagerMode.GroupManager)
                    viewModel.WindowTitle = viewModel.GroupManagerViewModel.TelemetryContextStageName;
            }
            else
            {
                if (viewModel.Mode.Value == CredentialManagerMode.NoGroups)
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName);
                else if (viewModel.Mode.Value == CredentialManagerMode.GroupManager)
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupManagerViewModel.TelemetryContextStageName);
            }

            // The shown view changed with Mode, so the modal is recentred to fit it.
            _controller.ReCenter();
        }

        /// <summary>
        /// Rebuilds the selector list from the stored groups; zero groups switch to the empty view,
        /// and a single group is preselected so Scan is enabled at once.
        /// </summary>
        private void LoadGroupSelectGroupInfo(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            IDictionary<Guid, string> credentialGroups = _credentialGroupsManager.GetCredentialGroupIds().Result;
            if (credentialGroups.Count > 0)
            {
                IEnumerable<CredentialGroupSelect> sorted = credentialGroups.Select(s => new CredentialGroupSelect(s));
                viewModel.GroupSelectViewModel.CredentialGroups.Value = new System.Collections.ObjectModel.ObservableCollection<CredentialGroupSelect>(sorted);

                //auto select if only 1 group exists (per specs) 
                if (viewModel.GroupSelectViewModel.CredentialGroups.Value.Count == 1)
                    viewModel.GroupSelectViewModel.CredentialGroups.Value[0].Selected.Value = true;
            }

            viewModel.Mode.Value = credentialGroups.Any() ? CredentialManagerMode.GroupSelector : CredentialManagerMode.NoGroups;

            // resize screen to fit the group selector
            _controller.ReCenter();
            
            // The heading is SSH for the SshButton source and WMI for any other source.
            viewModel.Title.Value = viewModel.Source == CredentialManagerSource.SshButton
                                        ? Strings.GetString(Strings.StringIndex.Heading_Login_Ssh)
                                        : Strings.GetString(Strings.StringIndex.Heading_Login_Wmi);
            
            if (string.IsNullOrWhiteSpace(viewModel.WindowTitle))
            {
                if (viewModel.Mode.Value == CredentialManagerMode.NoGroups)
                    viewModel.WindowTitle = viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName;
                else if (viewModel.Mode.Value == CredentialManagerMode.GroupSelector)
                    viewModel.WindowTitle = viewModel.GroupSelectViewModel.TelemetryContextStageName;
            }
            else
            {
                if (viewModel.Mode.Value == CredentialManagerMode.NoGroups)
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName);
                else if (viewModel.Mode.Value == CredentialManagerMode.GroupSelector)
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupSelectViewModel.TelemetryContextStageName);
            }
        }

        /// <summary>
        /// An id of Guid.Empty opens the editor to create a group; any other id opens that stored
        /// group for editing. The confirm label is Save or Create to match.
        /// </summary>
        private void LoadCredentialGroup(RapidDiscoveryCredentialManagerViewModel viewModel, Guid id)
        {
            var mode = id == Guid.Empty ? CredentialManagerMode.CreateGroup : CredentialManagerMode.EditGroup;
            if (mode == CredentialManagerMode.CreateGroup)
                AppRunner.Telemetry.EnterContextStage("Credential Manager Create Group");
            else if (mode == CredentialManagerMode.EditGroup)
                AppRunner.Telemetry.EnterContextStage("Credential Manager Edit Group");

            var groupEditorViewModel = viewModel.GroupEditorViewModel;
      
            groupEditorViewModel.DescriptionParagraph.Value = mode == CredentialManagerMode.CreateGroup
                ? Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_CreateEditGroup_DescriptionCreate)
                : Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_CreateEditGroup_DescriptionEdit);
            viewModel.Title.Value = mode == CredentialManagerMode.CreateGroup
                ? Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager_CreateGroup)
                : Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager_EditGroup);

            ButtonObject button = viewModel.GroupEditorViewModel.ConfirmButton;

            // Edit mode loads the group and wraps each stored credential as a row that reports
            // removals through RemoveCredentialCallBack; create mode asks the store for a new
            // group object and starts with no rows.
            if (mode == CredentialManagerMode.EditGroup)
            {
                button.UpdatableText.Value = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager_Save);
                ICredentialGroup group = _credentialGroupsManager.GetCredentialGroup(id).Result;
                groupEditorViewModel.Credentials.Value = new System.Collections.ObjectModel.ObservableCollection<Credentials>(_credentialGroupsManager
                                                                                                                               .GetCredentials(id).Result
                                                                                                                               .Select(s => new Credentials(s, RemoveCredentialCallBack)));
                groupEditorViewModel.Group = group;
            }
            else
            {
                button.UpdatableText.Value = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager_Create);
                groupEditorViewModel.Group = _credentialGroupsManager.MakeCredentialGroup().Result;
                groupEditorViewModel.Credentials.Value = new System.Collections.ObjectModel.ObservableCollection<Credentials>();
            }

            // The name box is filled from the group before Mode switches, so the editor appears
            // with its data already in place.
            groupEditorViewModel.GroupNameTextBox.Content = groupEditorViewModel.Group.Name;
            viewModel.Mode.Value = mode;

            _controller.ReCenter();
        }

        /// <summary>
        /// Shows the Windows credential prompt, owned by the modal's window handle, and adds a row
        /// when a non-blank user name comes back. A cancelled or blank result adds nothing.
        /// </summary>
        private void AddCredential(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            RapidDiscoveryCredentialGroupEditorViewModel groupEditorViewModel = viewModel.GroupEditorViewModel;

            // While set, this disables Quit, Back, Add and Confirm, so the modal cannot be closed
            // or changed while the prompt is open.
            viewModel.PromptingForCreds = true;
            IntPtr handle = new WindowInteropHelper(_controller.GetModal()).Handle;
            WinCredentialsUi.ICredentialResult result = WinCredentialsUi.PromptForGenericCredentials(handle,
                                                                                    Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_PromptTitle),
                                                                                    Strings.GetString(Strings.StringIndex.Body_RapidDiscovery_CredentialManager_PromptMessage));
            if (result != null && string.IsNullOrWhiteSpace(result.Username) == false)
            {
                groupEditorViewModel.Credentials.Value.Add(new Credentials(result, RemoveCredentialCallBack));
                // In edit mode, removing every row turns the label into Delete; an add that brings
                // the live count back to exactly 1 restores Save. For example, removing both of 2
                // rows shows Delete, and adding one shows Save again.
                if (viewModel.Mode.Value == CredentialManagerMode.EditGroup && groupEditorViewModel.Credentials.Value.Count(c => c.State.Value != CredentialState.Removed) == 1)
                    viewModel.GroupEditorViewModel.ConfirmButton.UpdatableText.Value = Strings.GetString(Strings.StringIndex.Button_RapidDiscovery_CredentialManager_Save);
            }

            // Cleared whatever the prompt returned, so the buttons are enabled again.
            viewModel.PromptingForCreds = false;
        }

        /// <summary>
        /// Runs when a row is removed and reads the field view model, since it has no parameter.
        /// Only edit mode reacts: with 0 rows left that are not Removed, the confirm label becomes
        /// Delete; otherwise it is left unchanged.
        /// </summary>
        private void RemoveCredentialCallBack()
        {
            if (_viewModel.Mode.Value == CredentialManagerMode.EditGroup)
            {
                RapidDiscoveryCredentialGroupEditorViewModel crewManagerViewModel = _viewModel.GroupEditorViewModel;
                int currentGroupSize = crewManagerViewModel.Credentials.Value.Count(c => c.State.Value != CredentialState.Removed);
                crewManagerViewModel.ConfirmButton.UpdatableText.Value = currentGroupSize == 0
                                                                             ? Strings.GetString(Strings.StringIndex.Button_Delete)
                                                                             : crewManagerViewModel.ConfirmButton.UpdatableText.Value;
            }
        }
    }
}
