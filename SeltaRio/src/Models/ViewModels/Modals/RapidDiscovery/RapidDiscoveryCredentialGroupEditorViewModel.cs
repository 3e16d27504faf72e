/*
 * Holds the view-model state for editing a credential group: the group, a name text box, an
 * observable list of credential entries and the dialog buttons. Each credential entry records
 * whether it was loaded from storage, newly entered or removed. CredentialGroup and its Edit and
 * Select variants wrap a group's id-and-name pair so that group lists can show a row with either
 * an Edit button or a selection flag.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Common.Helper.WinCredentialsUi;
using Security = System.Security;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    public class RapidDiscoveryCredentialGroupEditorViewModel
    {
        public RapidDiscoveryCredentialGroupEditorViewModel()
        {
            // Notify Properties
            DescriptionParagraph = new NotifyObject<String>();
            GroupNameTextBox = new TextBoxObject();
            // Only the wrapper is created here; this constructor does not set the collection
            // inside it.
            Credentials = new NotifyObject<ObservableCollection<Credentials>>();            
            
            AddCredentialButton = new ButtonObject();
            BackButton = new ButtonObject();
            ConfirmButton = new ButtonObject();
        }
        
        public ICredentialGroup Group { get; set; }
        
        public NotifyObject<String> DescriptionParagraph { get; set; }
        
        public TextBoxObject GroupNameTextBox { get; set; }
        
        public String CredentialsHeaderLabel { get; set; }
        
        public NotifyObject<ObservableCollection<Credentials>> Credentials { get; set; }
        
        public ButtonObject AddCredentialButton { get; set; }
        
        public ButtonObject BackButton { get; set; }
        
        public ButtonObject ConfirmButton { get; set; }
    }

    public class CredentialGroupEdit : CredentialGroup
    {
        /// <summary>
        /// The caller's action becomes this row's Edit command, so each row carries its own
        /// handler. The id and name come from the pair through the base constructor.
        /// </summary>
        public CredentialGroupEdit(KeyValuePair<Guid, String> group, Action<object> action) : base(group)
        {
            // Button Objects
            EditButton = new ButtonObject { Text = "Edit" };
            EditButton.SetCommand(action);
        }

        public ButtonObject EditButton { get; set; }
    }

    public class CredentialGroupSelect : CredentialGroup
    {
        public CredentialGroupSelect(KeyValuePair<Guid, String> group) : base(group)
        {
            // Notify Properties
            Selected = new NotifyObject<Boolean>();
        }

        public NotifyObject<Boolean> Selected { get; set; }
    }

    public class CredentialGroup
    {
        /// <summary>
        /// Key becomes Id and Value becomes Name, so a pair (g, "Servers") yields a group with Id g
        /// named "Servers".
        /// </summary>
        public CredentialGroup(KeyValuePair<Guid, String> group)
        {
            Id = group.Key;
            Name = group.Value;
        }

        public Guid Id { get; set; }
        
        public String Name { get; set; }
    }

    public class Credentials
    {
        /// <summary>
        /// Every other constructor chains here, so State exists before any of them sets its value.
        /// An entry built only through this constructor keeps RemoveButton null.
        /// </summary>
        public Credentials()
        {
            State = new NotifyObject<CredentialState>();
        }

        public Credentials(Action removeCallBack) : this()
        {
            RemoveButton = new ButtonObject();
            // State is set to Removed before the callback runs, so a callback that scans the list
            // already sees this entry flagged. A null callback is skipped.
            RemoveButton.SetCommand((x) =>
            {
                State.Value = CredentialState.Removed;
                removeCallBack?.Invoke();
            });

            RemoveButton.Text = "Remove";
        }

        /// <summary>
        /// Entries built from a credential result are marked New, keep the entered password and
        /// leave Id as Guid.Empty.
        /// </summary>
        public Credentials(ICredentialResult credential, Action removeCallBack) : this(removeCallBack)
        {
            // A blank or whitespace domain leaves the bare username. For example, "admin" with
            // domain "corp" gives "admin@corp", and with domain " " it gives "admin".
            UserName = string.IsNullOrWhiteSpace(credential.Domain) ? credential.Username : $"{credential.Username}@{credential.Domain}";
            Password = credential.Password;
            State.Value = CredentialState.New;
        }
        
        /// <summary>
        /// Entries from a stored credential are marked Existing and take its Id and user name.
        /// Password stays null.
        /// </summary>
        public Credentials(ICredential credential, Action removeCallBack) : this(removeCallBack)
        {
            Id = credential.Id;
            UserName = credential.UserName;
            State.Value = CredentialState.Existing;
        }
        
        public Guid Id { get; set; }

        public NotifyObject<CredentialState> State { get; set; }
        
        public String UserName { get; set; }
        
        public Security.SecureString Password { get; set; }

        public ButtonObject RemoveButton { get; set; }
    }
}
