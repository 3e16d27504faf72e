/*
 * These are the view models for the credential manager dialog and its remove and save prompts. The
 * manager model builds one sub-model per screen (empty state, group list, group selection, group
 * editor) along with Mode, Title and a quit button. Group rows wrap a Guid and name pair: editing
 * rows add an Edit button bound to a caller's action, and selection rows add a Selected flag.
 * Credentials entries can be built from several credential sources and track New, Existing or
 * Removed state. Removing an entry marks it and calls back; it does not delete it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Next.CredentialManagement;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    /// <summary>
    /// The constructor creates every notify wrapper, the button and all four screen sub-models.
    /// None of them is null after construction unless a caller replaces it through the public
    /// setters.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryCredentialManagerViewModel
    {
        public RapidDiscoveryCredentialManagerViewModel()
        {
            Mode = new NotifyObject<CredentialManagerMode>();
            Title = new NotifyObject<string>();
            QuitButton =new ButtonObject();
            GroupManagerEmptyViewModel = new RapidDiscoveryCredentialGroupManagerEmptyViewModel();
            GroupManagerViewModel = new RapidDiscoveryCredentialGroupManagerViewModel();
            GroupEditorViewModel = new RapidDiscoveryCredentialGroupEditorViewModel();
            GroupSelectViewModel = new RapidDiscoveryCredentialGroupSelectorViewModel();
        }

        public bool RunScan { get; set; } //Need to know if we should also run a scan if the credential manager was opened from the scan dialog
        public bool PromptingForCreds { get; set; }
        public string WindowTitle { get; set; }
        public NotifyObject<CredentialManagerMode> Mode { get; set; }
        public CredentialManagerSource Source { get; set; }
        public NotifyObject<string> Title { get; set; }
        public ButtonObject QuitButton { get; set; }
        public RapidDiscoveryCredentialGroupManagerEmptyViewModel GroupManagerEmptyViewModel { get; set; }
        public RapidDiscoveryCredentialGroupManagerViewModel GroupManagerViewModel { get; set; }
        public RapidDiscoveryCredentialGroupSelectorViewModel GroupSelectViewModel { get; set; }
        public RapidDiscoveryCredentialGroupEditorViewModel GroupEditorViewModel { get; set; }
    }

    /// <summary>
    /// The empty-state screen has its own CreateGroupButton, separate from the one on the group
    /// manager screen, so each button's command must be wired on its own.
    /// </summary>
    public class RapidDiscoveryCredentialGroupManagerEmptyViewModel
    {
        public RapidDiscoveryCredentialGroupManagerEmptyViewModel()
        {
            CreateGroupButton = new ButtonObject();
            // The setter is private, so this stage name is fixed at construction and cannot be
            // changed by callers.
            TelemetryContextStageName = "Credential Manager Empty";
        }

        public string DescriptionParagraph { get; set; }
        public string TelemetryContextStageName { get; private set; }
        public ButtonObject CreateGroupButton { get; set; }
    }

    /// <summary>
    /// The group list screen holds rows of CredentialGroupEdit, each of which carries its own Edit
    /// button.
    /// </summary>
    public class RapidDiscoveryCredentialGroupManagerViewModel
    {
        public RapidDiscoveryCredentialGroupManagerViewModel()
        {
            CredentialGroups = new NotifyObject<ObservableCollection<CredentialGroupEdit>>();
            CancelButton = new ButtonObject();
            CreateGroupButton = new ButtonObject();
            TelemetryContextStageName = "Credential Manager Group Manager";
        }
        public NotifyObject<ObservableCollection<CredentialGroupEdit>> CredentialGroups { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject CreateGroupButton { get; set; }
        public string DescriptionParagraph { get; set; }
        public string TelemetryContextStageName { get; private set; }
    }

    /// <summary>
    /// The selection screen holds CredentialGroupSelect rows, whose Selected flags mark the groups
    /// picked before ScanButton is used.
    /// </summary>
    public class RapidDiscoveryCredentialGroupSelectorViewModel
    {
        public RapidDiscoveryCredentialGroupSelectorViewModel()
        {
            DescriptionParagraph = new NotifyObject<string>();
            CredentialGroups = new NotifyObject<ObservableCollection<CredentialGroupSelect>>();
            CredentialManagerButton = new ButtonObject();
            ScanButton = new ButtonObject();
            TelemetryContextStageName = "Credential Manager Group Select";
        }

        public string TelemetryContextStageName { get; private set; }
        public NotifyObject<string> DescriptionParagraph { get; set; }
        public NotifyObject<ObservableCollection<CredentialGroupSelect>> CredentialGroups { get; set; }
        public ButtonObject CredentialManagerButton { get; set; }
        public ButtonObject ScanButton { get; set; }
    }

    /// <summary>
    /// Unlike the other three screens, the editor has no TelemetryContextStageName.
    /// </summary>
    public class RapidDiscoveryCredentialGroupEditorViewModel
    {
        public RapidDiscoveryCredentialGroupEditorViewModel()
        {
            DescriptionParagraph = new NotifyObject<string>();
            GroupNameTextBox = new TextBoxObject();
            Credentials = new NotifyObject<ObservableCollection<Credentials>>();
            AddCredentialButton = new ButtonObject();
            BackButton = new ButtonObject();
            ConfirmButton = new ButtonObject();
        }

        public ICredentialGroup Group { get; set; } //Used for editing existing credential groups.
        public NotifyObject<string> DescriptionParagraph { get; set; }
        public TextBoxObject GroupNameTextBox { get; set; }
        public string CredentialsHeaderLabel { get; set; }
        /// <summary>
        /// Removed entries stay in this collection with State set to Removed, so code that reads it
        /// must filter on State.
        /// </summary>
        public NotifyObject<ObservableCollection<Credentials>> Credentials { get; set; }

        public ButtonObject AddCredentialButton { get; set; }
        public ButtonObject BackButton { get; set; }
        public ButtonObject ConfirmButton { get; set; }
    }

    public class CredentialGroupEdit : CredentialGroup
    {
        /// <summary>
        /// The group's Guid key and name value go to the base class. The caller's action becomes
        /// the Edit command, and that command receives the button's command parameter.
        /// </summary>
        public CredentialGroupEdit(KeyValuePair<Guid, string> group, Action<object> action) : base(group)
        {
            EditButton = new ButtonObject
            {
                Text = "Edit"
            };
            EditButton.SetCommand(action);
        }

        public ButtonObject EditButton { get; set; }
    }

    public class CredentialGroupSelect : CredentialGroup
    {
        public CredentialGroupSelect(KeyValuePair<Guid, string> group) : base(group)
        {
            // A new row starts with a freshly created Selected wrapper and is given no initial
            // value here.
            Selected = new NotifyObject<bool>();
        }

        public NotifyObject<bool> Selected { get; set; }
    }

    public class CredentialGroup
    {
        /// <summary>
        /// The dictionary key becomes Id and the value becomes Name. For example, a pair of
        /// (someGuid, "Linux servers") gives Id someGuid and Name "Linux servers".
        /// </summary>
        public CredentialGroup(KeyValuePair<Guid, string> group)
        {
            Id = group.Key;
            Name = group.Value;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Credentials
    {
        /// <summary>
        /// This constructor creates only State. RemoveButton stays null, so only the overloads that
        /// take a callback produce a removable entry.
        /// </summary>
        public Credentials()
        {
            State = new NotifyObject<CredentialState>();
        }

        public Credentials(Action removeCallBack) : this()
        {
            RemoveButton = new ButtonObject();
            // State is set to Removed before the callback runs, so the callback already sees the
            // entry as removed. A null callback is skipped, and the state change still happens.
            RemoveButton.SetCommand(x =>
            {
                State.Value = CredentialState.Removed;
                removeCallBack?.Invoke();
            });
            RemoveButton.Text = "Remove";
        }

        public Credentials(GartaTro.Collector.Common.Helper.WinCredentialsUi.ICredentialResult credential, Action removeCallBack) : this(removeCallBack)
        {
            // A non-blank domain is appended after an @, so user "admin" with domain "corp"
            // becomes "admin@corp". A null, empty or whitespace domain leaves just "admin".
            UserName = !string.IsNullOrWhiteSpace(credential.Domain) ? credential.Username + "@" + credential.Domain : credential.Username;
            Password = credential.Password;
            State.Value = CredentialState.New;
        }

        /// <summary>
        /// Only this overload fills the SU user name and password, the communication protocol and
        /// the SSH elevation method, so entries built any other way leave those fields null.
        /// </summary>
        public Credentials(SeltaRio.Controls.Modals.RapidDiscovery.AddCredential.ICredentialResult credentialResult, Action removeCredentialCallBack) : this(removeCredentialCallBack)
        {
            UserName = credentialResult.Username;
            Password = credentialResult.Password;
            SuUserName = credentialResult.SuUsername;
            SuPassword = credentialResult.SuPassword;
            CommunicationProtocol = credentialResult.CommunicationMethod;
            SshElevationMethod = credentialResult.SshElevationMethod;
            State.Value = CredentialState.New;
        }

        /// <summary>
        /// Only Id and UserName are taken here, so Password stays null for entries loaded this way.
        /// </summary>
        public Credentials(ICredential credential, Action removeCallBack) : this(removeCallBack)
        {
            Id = credential.Id;
            UserName = credential.UserName;
            State.Value = CredentialState.Existing;
        }

        public Credentials(RemoteCredential remoteCredential,Action removeCallBack) : this(removeCallBack)
        {
            Id = remoteCredential.Id;

            // Only the first credential of the remote credential is used, and First throws
            // InvalidOperationException when the collection is empty.
            var credential = remoteCredential.Credentials.First();
            UserName = credential.UserName;
            // The password task is awaited synchronously through Result, so this constructor
            // blocks until GetPassword completes.
            Password = credential.GetPassword().Result;
            CommunicationProtocol = remoteCredential.CommunicationProtocol;
            SshElevationMethod = remoteCredential.SshElevationMethod;

            State.Value = CredentialState.Existing;
        }

        /// <summary>
        /// Id is the empty Guid for New entries and is set only by the two overloads that load
        /// Existing credentials.
        /// </summary>
        public Guid Id { get; set; }
        public NotifyObject<CredentialState> State { get; set; }
        public string UserName { get; set; }
        public SecureString Password { get; set; }
        public string SuUserName { get; set; }
        public SecureString SuPassword { get; set; }
        public string CommunicationProtocol { get; set; }
        public string SshElevationMethod { get; set; }

        public ButtonObject RemoveButton { get; set; }
    }

    /// <summary>
    /// This is the remove confirmation: the title and paragraph text, a remove button and a no
    /// button, and ServerCount for how many servers the removal concerns.
    /// </summary>
    public class RapidDiscoveryRemoveViewModel
    {
        public RapidDiscoveryRemoveViewModel()
        {
            RemoveButton = new ButtonObject();
            NoButton = new ButtonObject();
        }

        public string Title { get; set; }
        public string Paragraph { get; set; }
        public ButtonObject RemoveButton { get; set; }
        public ButtonObject NoButton { get; set; }
        public int ServerCount { get; set; }
    }

    /// <summary>
    /// This is the save prompt, which offers only a yes button and a no button under its title and
    /// paragraph.
    /// </summary>
    public class RapidDiscoverySavePromptViewModel
    {
        public RapidDiscoverySavePromptViewModel()
        {
            YesButton = new ButtonObject();
            NoButton = new ButtonObject();
        }

        public string Title { get; set; }
        public string Paragraph { get; set; }
        public ButtonObject YesButton { get; set; }
        public ButtonObject NoButton { get; set; }
    }

}
