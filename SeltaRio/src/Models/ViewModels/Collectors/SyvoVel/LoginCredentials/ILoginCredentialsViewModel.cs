/*
 * View model behind a credentials modal: a user name field, a password kept in a
 * SecureStringField, title, notes and button labels, and OK and Cancel commands. It is disposable
 * and also an IModalViewModel.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Classes;
using SeltaRio.Resources.Finals;
using System;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.LoginCredentials
{
    public interface ILoginCredentialsViewModel : IModalViewModel, IDisposable
    {
        public StringField UserName { get; set; }

        public SecureStringField Password { get; set; }

        public string Title { get; set; }
        public string Notes { get; set; }
        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }

        public ICommand OK { get; set; }
        public ICommand Cancel { get; set; }
    }
}
