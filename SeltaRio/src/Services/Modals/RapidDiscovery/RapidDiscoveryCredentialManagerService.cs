/*
 * Runs one credential-manager modal that switches between four screens (empty state, group list,
 * scan selector and group editor) by setting the shared view model's Mode. GetViewModel builds
 * every sub-view-model once and wires their buttons. The Source given to the constructor picks the
 * first screen: the settings entry loads the group list, and the WMI, SSH and vCenter entries load
 * the selector. Each loader reads groups and credentials from the credential groups manager,
 * blocking on every task, and then re-centers the window. PromptingForCreds is set while the
 * add-credential dialog is open and disables most buttons.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using CredentialState = SeltaRio.Models.ViewModels.Modals.RapidDiscovery.CredentialState;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryCredentialManagerService : BaseModalService<RapidDiscoveryCredentialManagerController, RapidDiscoveryCredentialManagerViewModel>
    {
        /// <summary>
        /// Holds all group and credential data. Confirm also casts it to ICredentialManager to
        /// build credentials, so the instance supplied must implement both interfaces or the cast
        /// throws.
        /// </summary>
        private readonly ICredentialGroupsManager _credentialGroupsManager;

        /// <summary>
        /// Passes a null view model, so the other constructor creates a new one.
        /// </summary>
        public RapidDiscoveryCredentialManagerService(RapidDiscoveryCredentialManagerController controller, ICredentialGroupsManager credentialGroupsManager,  CredentialManagerSource source) : this(null, controller, credentialGroupsManager, source) { }

        public RapidDiscoveryCredentialManagerService(RapidDiscoveryCredentialManagerViewModel viewModel, RapidDiscoveryCredentialManagerController controller, ICredentialGroupsManager credentialGroupsManager, CredentialManagerSource source)
        {
            _controller = controller;
            _credentialGroupsManager = credentialGroupsManager;
            // A supplied view model is reused as it is. Source is written onto it in both cases,
            // and the Set methods read it later to choose the first screen.
            _viewModel = (viewModel == null) ? new RapidDiscoveryCredentialManagerViewModel() : viewModel;
            _viewModel.Source = source;
        }

        public RapidDiscoveryCredentialManagerViewModel GetViewModel()
        {
            _viewModel.Title.Value = Strings.GetString(Strings.StringIndex.SETTINGS);
            _viewModel.QuitButton.Name = "Quit";
            // Quit is disabled while the add-credential dialog is open.
            _viewModel.QuitButton.SetCommand(x =>
            {
                _controller.CloseModal();
            }, x => !_viewModel.PromptingForCreds);

            // This order matters. The list and selector loaders may run inside the next two calls
            // and read GroupManagerEmptyViewModel, so it must be built first. The editor is only
            // used from button commands, which run after all four exist.
            SetGroupManagerEmptyViewModel(_viewModel);
            SetGroupManagerViewModel(_viewModel);
            SetGroupSelectViewModel(_viewModel);
            SetGroupEditorViewModel(_viewModel);

            return _viewModel;
        }

        /// <summary>
        /// The empty screen's only action opens the editor in create mode.
        /// </summary>
        private void SetGroupManagerEmptyViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var emptyViewModel = new RapidDiscoveryCredentialGroupManagerEmptyViewModel();
            emptyViewModel.DescriptionParagraph = Strings.GetString(Strings.StringIndex.CRED_MAN_EMPTY_DESC);
            emptyViewModel.CreateGroupButton.Text = Strings.GetString(Strings.StringIndex.TEXT_CREATE_CRED_GROUP);
            emptyViewModel.CreateGroupButton.SetCommand(x =>
            {
                // LoadCredentialGroup treats Guid.Empty as the signal to create a group rather
                // than edit one.
                LoadCredentialGroup(viewModel, Guid.Empty);
            });

            viewModel.GroupManagerEmptyViewModel = emptyViewModel;
        }

        /// <summary>
        /// Cancel depends on how the modal was opened: from settings it closes the modal, and
        /// otherwise it returns to the scan selector.
        /// </summary>
        private void SetGroupManagerViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var managerViewModel = new RapidDiscoveryCredentialGroupManagerViewModel();
            managerViewModel.DescriptionParagraph = Strings.GetString(Strings.StringIndex.CRED_MAN_MAN_DESC);
            managerViewModel.CancelButton.Text = Strings.GetString(Strings.StringIndex.TEXT_CANCEL);
            managerViewModel.CancelButton.SetCommand(x =>
            {
                if (viewModel.Source == CredentialManagerSource.CredentialManagerButton)
                {
                    _controller.CloseModal();
                }
                else
                {
                    LoadGroupSelectGroupInfo(viewModel);
                }
            });
            managerViewModel.CreateGroupButton.Text = Strings.GetString(Strings.StringIndex.CREATE_NEW);
            managerViewModel.CreateGroupButton.SetCommand(x =>
            {
                LoadCredentialGroup(viewModel, Guid.Empty);
            });

            viewModel.GroupManagerViewModel = managerViewModel;

            // Only the settings entry starts on the group list. This must follow the assignment
            // above, because the loader fills GroupManagerViewModel.
            if (viewModel.Source == CredentialManagerSource.CredentialManagerButton)
            {
                LoadGroupManagerGroupInfo(viewModel);
            }
        }

        private void SetGroupSelectViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var managerViewModel = new RapidDiscoveryCredentialGroupSelectorViewModel();
            var descOne = Strings.GetString(Strings.StringIndex.CRED_GROUP_SELECT_DESC);
            // The format string gets one argument: the WMI label, the SSH label, or the literal "a
            // vSphere SDK session" for any other source.
            managerViewModel.DescriptionParagraph.Value = string.Format(descOne, (viewModel.Source == CredentialManagerSource.WmiButton) ? Strings.GetString(Strings.StringIndex.TEXT_WMI_LABEL) : ((viewModel.Source == CredentialManagerSource.SshButton) ? Strings.GetString(Strings.StringIndex.TEXT_SSH_LABEL) : "a vSphere SDK session"));
            managerViewModel.CredentialManagerButton.Text = Strings.GetString(Strings.StringIndex.TEXT_SHOW_MANAGER);
            managerViewModel.CredentialManagerButton.SetCommand(x =>
            {
                LoadGroupManagerGroupInfo(viewModel);
            });
            managerViewModel.ScanButton.Text = Strings.GetString(Strings.StringIndex.TEXT_SCAN);
            // Scan sets RunScan before closing, so the caller can tell a scan request from a plain
            // close. Scan is enabled only when at least one group is selected, and a null group
            // list counts as zero.
            managerViewModel.ScanButton.SetCommand(x =>
            {
                viewModel.RunScan = true;
                _controller.CloseModal();
            }, x =>
            {
                return (managerViewModel.CredentialGroups.Value?.Count(c => c.Selected.Value) ?? 0) > 0;
            });

            viewModel.GroupSelectViewModel = managerViewModel;

            // Scan sources start on the selector, and the settings source does not.
            if (viewModel.Source == CredentialManagerSource.WmiButton || viewModel.Source == CredentialManagerSource.SshButton || viewModel.Source == CredentialManagerSource.VCenterButton)
            {
                LoadGroupSelectGroupInfo(viewModel);
            }
        }

        /// <summary>
        /// The editor serves both create and edit modes. LoadCredentialGroup fills its Group, name
        /// and credentials before it is shown.
        /// </summary>
        private void SetGroupEditorViewModel(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var groupEditor = new RapidDiscoveryCredentialGroupEditorViewModel();
            groupEditor.GroupNameTextBox.Title = Strings.GetString(Strings.StringIndex.CRED_GROUP_NAME);
            groupEditor.CredentialsHeaderLabel = Strings.GetString(Strings.StringIndex.LABEL_CREDS);
            // Add and Back are disabled while the add-credential dialog is open.
            groupEditor.AddCredentialButton.SetCommand(x =>
            {
                AddCredential(viewModel);
            }, x => !viewModel.PromptingForCreds);
            groupEditor.AddCredentialButton.Text = Strings.GetString(Strings.StringIndex.ADD_CRED_SHORT);
            groupEditor.BackButton.SetCommand(x =>
            {
                // Back returns to the list without writing anything in Credentials to the manager.
                LoadGroupManagerGroupInfo(viewModel);
            }, x => !viewModel.PromptingForCreds);
            groupEditor.BackButton.Text = Strings.GetString(Strings.StringIndex.TEXT_BACK);
            // Confirm writes the editor's pending rows to the manager. AddedNew rows are built
            // into remote credentials and added. Removed rows are deleted only in edit mode, since
            // a new group has nothing stored. All other rows are left unchanged.
            groupEditor.ConfirmButton.SetCommand(async x =>
            {
                var credentialGroup = groupEditor.Group;

                foreach (var cred in groupEditor.Credentials.Value)
                {
                    // The rename request sits inside the credential loop, so it is sent only when
                    // the editor has at least one row. A change in letter case alone is not sent
                    // here.
                    var name = viewModel.GroupEditorViewModel.GroupNameTextBox.Content;
                    if (!name.Equals(credentialGroup.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        await _credentialGroupsManager.RenameCredentialGroup(credentialGroup.Id, name);
                    }

                    if (cred.State.Value == CredentialState.New)
                    {
                        var credential = await ((ICredentialManager)_credentialGroupsManager).MakeRemoteCredential(cred.UserName, cred.Password, cred.SshElevationMethod, cred.CommunicationProtocol);
                        // With the su elevation method, a second credential holding the su account
                        // is nested inside the remote credential before it is added.
                        if (cred.SshElevationMethod == "su")
                        {
                            var subSudoCredential = await ((ICredentialManager)_credentialGroupsManager).MakeCredential(cred.SuUserName, cred.SuPassword);
                            credential.Credentials.Add(subSudoCredential);
                        }
                        await _credentialGroupsManager.AddCredentialToCredentialGroup(credentialGroup.Id, credential);
                    }
                    else
                    {
                        if (viewModel.Mode.Value == CredentialManagerMode.EditGroup && cred.State.Value == CredentialState.Removed)
                        {
                            await _credentialGroupsManager.RemoveCredentialFromCredentialGroup(credentialGroup.Id, cred.Id);
                        }
                    }
                }

                // The group object is also renamed to the text box content, whether or not the
                // name changed.
                await credentialGroup.Rename(groupEditor.GroupNameTextBox.Content);

                // Reloading the list shows the saved changes. In the enable rule that follows,
                // create mode needs at least one row that is not Removed, every mode needs a name,
                // and the add-credential dialog must be closed. A group in edit mode may therefore
                // be saved with no credentials.
                LoadGroupManagerGroupInfo(viewModel);
            }, x => (viewModel.Mode.Value != CredentialManagerMode.CreateGroup || groupEditor.Credentials.Value.Any(w => w.State.Value != CredentialState.Removed)) && !viewModel.PromptingForCreds && viewModel.GroupEditorViewModel.GroupNameTextBox.HasContent.Value);

            viewModel.GroupEditorViewModel = groupEditor;
        }

        /// <summary>
        /// Shows the group list, or the empty screen when the manager has no groups.
        /// </summary>
        private void LoadGroupManagerGroupInfo(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            viewModel.Title.Value = Strings.GetString(Strings.StringIndex.SETTINGS);
            var credGroups = _credentialGroupsManager.GetCredentialGroupIds().Result;
            // With no groups, the earlier list is left in place but hidden, because Mode becomes
            // GroupManagerEmpty.
            if (credGroups.Count > 0)
            {
                // Each row's edit action captures its group's Key and opens the editor in edit
                // mode for that group.
                var groups = credGroups.Select(s => new CredentialGroupEdit(s, x =>
                {
                    LoadCredentialGroup(viewModel, s.Key);
                }));
                viewModel.GroupManagerViewModel.CredentialGroups.Value = new ObservableCollection<CredentialGroupEdit>(groups);
            }

            viewModel.Mode.Value = (credGroups.Any()) ? CredentialManagerMode.GroupManager : CredentialManagerMode.GroupManagerEmpty;
            // An empty WindowTitle marks the first screen shown, and its telemetry stage name
            // becomes the title. On later visits the title is already set, so the stage is entered
            // in telemetry instead.
            if (string.IsNullOrWhiteSpace(viewModel.WindowTitle))
            {
                if (viewModel.Mode.Value == CredentialManagerMode.GroupManagerEmpty)
                {
                    viewModel.WindowTitle = viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName;
                }
                else if (viewModel.Mode.Value == CredentialManagerMode.GroupManager)
                {
                    viewModel.WindowTitle = viewModel.GroupManagerViewModel.TelemetryContextStageName;
                }
            }
            else
            {
                if (viewModel.Mode.Value == CredentialManagerMode.GroupManagerEmpty)
                {
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName);
                }
                else if (viewModel.Mode.Value == CredentialManagerMode.GroupManager)
                {
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupManagerViewModel.TelemetryContextStageName);
                }
            }

            _controller.ReCenter();
        }

        /// <summary>
        /// Shows the scan selector with the groups unselected, or the empty screen when there are
        /// none.
        /// </summary>
        private void LoadGroupSelectGroupInfo(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var credGroups = _credentialGroupsManager.GetCredentialGroupIds().Result;
            if (credGroups.Count > 0)
            {
                var groups = credGroups.Select(s => new CredentialGroupSelect(s));
                viewModel.GroupSelectViewModel.CredentialGroups.Value = new ObservableCollection<CredentialGroupSelect>(groups);

                // A lone group is preselected so Scan is enabled at once. With two or more groups,
                // every group starts unselected.
                if (viewModel.GroupSelectViewModel.CredentialGroups.Value.Count == 1)
                {
                    viewModel.GroupSelectViewModel.CredentialGroups.Value[0].Selected.Value = true;
                }
            }

            // With no groups the modal falls back to the empty screen, whose button leads to the
            // editor.
            viewModel.Mode.Value = (credGroups.Any()) ? CredentialManagerMode.GroupSelector : CredentialManagerMode.GroupManagerEmpty;
            _controller.ReCenter();

            // The title follows Source: the SSH label, the WMI label, or the literal "vCenter" for
            // any other source.
            viewModel.Title.Value = (viewModel.Source == CredentialManagerSource.SshButton) ? Strings.GetString(Strings.StringIndex.TEXT_SSH_LABEL) : ((viewModel.Source == CredentialManagerSource.WmiButton) ? Strings.GetString(Strings.StringIndex.TEXT_WMI_LABEL) : "vCenter");

            // The first-visit rule matches the list loader: set WindowTitle on the first screen
            // and enter a telemetry stage on later ones. The returns have no effect, because no
            // code follows them.
            if (string.IsNullOrWhiteSpace(viewModel.WindowTitle))
            {
                if (viewModel.Mode.Value == CredentialManagerMode.GroupManagerEmpty)
                {
                    viewModel.WindowTitle = viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName;
                    return;
                }
                else if (viewModel.Mode.Value == CredentialManagerMode.GroupSelector)
                {
                    viewModel.WindowTitle = viewModel.GroupSelectViewModel.TelemetryContextStageName;
                    return;
                }
            }
            else
            {
                if (viewModel.Mode.Value == CredentialManagerMode.GroupManagerEmpty)
                {
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupManagerEmptyViewModel.TelemetryContextStageName);
                    return;
                }
                else if(viewModel.Mode.Value == CredentialManagerMode.GroupSelector)
                {
                    AppRunner.Telemetry.EnterContextStage(viewModel.GroupSelectViewModel.TelemetryContextStageName);
                    return;
                }
            }
        }

        /// <summary>
        /// Guid.Empty creates a new group through the manager, and any other id loads that stored
        /// group and its credentials. Both paths replace the editor's Credentials, Group and name,
        /// so nothing carries over from an earlier visit.
        /// </summary>
        private void LoadCredentialGroup(RapidDiscoveryCredentialManagerViewModel viewModel, Guid id)
        {
            var mode = (id == Guid.Empty) ? CredentialManagerMode.CreateGroup : CredentialManagerMode.EditGroup;
            // Unlike the list and selector loaders, this loader always enters a telemetry stage.
            if(mode == CredentialManagerMode.CreateGroup)
            {
                AppRunner.Telemetry.EnterContextStage("Credential Manager Create Group");
            }
            else if(mode == CredentialManagerMode.EditGroup)
            {
                AppRunner.Telemetry.EnterContextStage("Credential Manager Edit Group");
            }
            var editor = viewModel.GroupEditorViewModel;
            editor.DescriptionParagraph.Value = (mode == CredentialManagerMode.CreateGroup) ? Strings.GetString(Strings.StringIndex.CRED_GROUP_NEW_DESC) : Strings.GetString(Strings.StringIndex.CRED_GROUP_EDIT_DESC);
            viewModel.Title.Value = (mode == CredentialManagerMode.CreateGroup) ? Strings.GetString(Strings.StringIndex.TEXT_CREATE_CRED_GROUP) : Strings.GetString(Strings.StringIndex.TEXT_EDIT_GROUP);
            var confirmButton = viewModel.GroupEditorViewModel.ConfirmButton;
            if (mode == CredentialManagerMode.EditGroup)
            {
                // AddCredential and RemoveCredentialCallBack later change this edit-mode text as
                // rows are added or all are removed.
                confirmButton.UpdatableText.Value = Strings.GetString(Strings.StringIndex.TEXT_ADD_CRED);
                var credGroup = _credentialGroupsManager.GetCredentialGroup(id).Result;
                // Each stored credential becomes a row that is given RemoveCredentialCallBack.
                var creds = _credentialGroupsManager.GetCredentials(id).Result.Select(s => new Credentials(s, RemoveCredentialCallBack));
                editor.Credentials.Value = new ObservableCollection<Credentials>(creds);
                editor.Group = credGroup;
                editor.GroupNameTextBox.Content = credGroup.Name;
            }
            else
            {
                confirmButton.UpdatableText.Value = Strings.GetString(Strings.StringIndex.CREATE_GROUP);
                // Create mode gets a group object from the manager up front, so Confirm can
                // address it by Id when adding credentials.
                var credGroup = _credentialGroupsManager.MakeCredentialGroup().Result;
                editor.Credentials.Value = new ObservableCollection<Credentials>();
                editor.Group = credGroup;
                editor.GroupNameTextBox.Content = credGroup.Name;
            }

            // Mode is set last, after the editor holds its data.
            viewModel.Mode.Value = mode;
            _controller.ReCenter();
        }

        /// <summary>
        /// Opens the add-credential dialog modally and appends its result as a new row.
        /// PromptingForCreds stays true for the whole call, which disables every button whose
        /// can-execute check reads it.
        /// </summary>
        private void AddCredential(RapidDiscoveryCredentialManagerViewModel viewModel)
        {
            var editor = viewModel.GroupEditorViewModel;

            viewModel.PromptingForCreds = true;

            SeltaRio.Controls.Modals.RapidDiscovery.AddCredential.ICredentialResult credResult = null;
            using (var factory = new SeltaRio.Controls.Modals.RapidDiscovery.AddCredential.AddCredentialModalFactory())
            {
                var addCredModal = factory.Get();
                // The dialog window stays on the app's window stack while ShowDialog blocks and is
                // removed right after.
                AppRunner.AddWindowToStack(addCredModal.Window);
                var sender = addCredModal.ShowDialog();
                AppRunner.RemoveWindowFromStack(addCredModal.Window);
                addCredModal.Close();

                // Only a true dialog result counts. A false or null result leaves credResult null,
                // so no row is added.
                if (sender.HasValue && sender.Value)
                {
                    credResult = addCredModal.CredentialResult;
                }
            }

            // A result with a blank username is also ignored.
            if (credResult != null && !string.IsNullOrWhiteSpace(credResult.Username))
            {
                editor.Credentials.Value.Add(new Credentials(credResult, RemoveCredentialCallBack));

                // In edit mode, the confirm text reverts to TEXT_ADD_CRED when this row makes the
                // count of non-removed rows exactly one, for example after every stored row was
                // marked Removed.
                if (viewModel.Mode.Value == CredentialManagerMode.EditGroup && editor.Credentials.Value.Count(c => c.State.Value != CredentialState.Removed) == 1)
                {
                    viewModel.GroupEditorViewModel.ConfirmButton.UpdatableText.Value = Strings.GetString(Strings.StringIndex.TEXT_ADD_CRED);
                }
            }

            viewModel.PromptingForCreds = false;
        }

        /// <summary>
        /// Credential rows call this method. It reads the _viewModel field, not a parameter, so it
        /// acts on the view model this service holds.
        /// </summary>
        private void RemoveCredentialCallBack()
        {
            if (_viewModel.Mode.Value == CredentialManagerMode.EditGroup)
            {
                var editor = _viewModel.GroupEditorViewModel;

                var count = editor.Credentials.Value.Count(c => c.State.Value != CredentialState.Removed);

                // When every row is marked Removed in edit mode, confirm shows the
                // BUTTON_REMOVE_CREDENTIAL text. Otherwise it keeps its current text, and create
                // mode never changes it here.
                editor.ConfirmButton.UpdatableText.Value = (count == 0) ? Strings.GetString(Strings.StringIndex.BUTTON_REMOVE_CREDENTIAL) : editor.ConfirmButton.UpdatableText.Value;
            }
        }
    }
}
