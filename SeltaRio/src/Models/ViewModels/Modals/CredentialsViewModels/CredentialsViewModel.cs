/*
 * Three dialog models for asking for credentials, each a bag of settable properties with a title,
 * notes, button captions and OK and Cancel commands. CredentialsViewModel and
 * ADCredentialsViewModel have identical members, a user name field and a password field.
 * SudoPasswordViewModel drops the user name and holds only a password. None of them sets its own
 * flags, so the code that shows the dialog must fill them and read Cancelled and PasswordIsCached
 * back.
 */
using SeltaRio.Models.Classes;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.CredentialsViewModels
{
    public class CredentialsViewModel
    {
        public string Title { get; set; }
        public string Notes { get; set; }
        public StringField UserName { get; set; }
        public SecureStringField Password { get; set; }
        public bool PasswordIsCached { get; set; }
        public bool Cancelled { get; set; }
        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public ICommand OK { get; set; }
        public ICommand Cancel { get; set; }
    }
    public class ADCredentialsViewModel
    {
        public string Title { get; set; }
        public string Notes { get; set; }
        public StringField UserName { get; set; }
        public SecureStringField Password { get; set; }
        public bool PasswordIsCached { get; set; }
        public bool Cancelled { get; set; }
        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public ICommand OK { get; set; }
        public ICommand Cancel { get; set; }
    }
    public class SudoPasswordViewModel
    {
        public string Title { get; set; }
        public string Notes { get; set; }
        public SecureStringField Password { get; set; }
        public bool PasswordIsCached { get; set; }
        public bool Cancelled { get; set; }
        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public ICommand OK { get; set; }
        public ICommand Cancel { get; set; }
    }
}
