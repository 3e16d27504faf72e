/*
 * SSH login prompt bound to a view model: edits push SecureStrings into the view model, and the
 * yes event copies all credentials onto the window's own properties before closing with true. Two
 * boxes show the same login password and mirror each other, while the su password uses a single
 * box. Close disposes the view model before the window closes.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.Utility;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;

namespace SeltaRio.Controls.Modals.CredentialsModals;

public partial class SshLoginCredentialsModal : ISshLoginCredentialsModal
{
    public SshLoginCredentialsModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public SshLoginCredentialsModal(ISshLoginCredentialsViewModel viewModel)
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;

        DataContext = viewModel;
        // Credentials are copied only here, so after cancel or no these properties stay null.
        viewModel.YesClicked += (sender, eventArgs) =>
        {
            UserName = viewModel.Username;
            Password = viewModel.Password;
            SuUserName = viewModel.SuUsername;
            SuPassword = viewModel.SuPassword;
            ElevationMethod = viewModel.ElevationMethod;
            // Set after the copies so that, by the time ShowDialog returns true, the properties
            // are already filled.
            DialogResult = true;
        };
        viewModel.CancelClicked += (sender, eventArgs) =>
        {
            // Cancel and no both give false, so the caller cannot tell them apart from the dialog
            // result.
            DialogResult = false;
        };

        viewModel.NoClicked += (sender, eventArgs) =>
        {
            DialogResult = false;
        };

        // A null or empty password skips the pre-fill; both branches then call FocusAndSelectAll
        // on passwordPasswordBoxRoot.
        if (viewModel.Password is { Length: > 0 })
        {
            var password = viewModel.Password.UnSecure();
            passwordPasswordBox.Password = password;
            passwordPasswordBoxRoot.Password = password;
            passwordPasswordBoxRoot.FocusAndSelectAll();
        }
        else
            passwordPasswordBoxRoot.FocusAndSelectAll();
    }

    public IModalViewModel ViewModel => DataContext as IModalViewModel;

    public Window Window => this;

    public string UserName { get; set; }
    public SecureString Password { get; set; }
    public string SuUserName { get; set; }
    public SecureString SuPassword { get; set; }
    public string ElevationMethod { get; set; }
    /// <summary>
    /// Always null; this window never supplies a sudo password.
    /// </summary>
    public SecureString SudoPassword => null;

    private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        var passwordBox = (PasswordBox)sender;
        ((ISshLoginCredentialsViewModel)ViewModel).Password = passwordBox.SecurePassword;

        // Whichever login box changed is copied into the other with this handler detached, because
        // setting Password raises PasswordChanged and would otherwise re-enter this handler and
        // write back without end.
        if (passwordBox == passwordPasswordBox)
        {
            //To make sure toggle shows value when hide password is updated.
            passwordPasswordBoxRoot.PasswordChanged -= passwordBox_PasswordChanged;
            passwordPasswordBoxRoot.Password = passwordBox.Password;
            passwordPasswordBoxRoot.PasswordChanged += passwordBox_PasswordChanged;
        }
        else
        {
            //To make sure toggle shows value when hide password is updated.
            passwordPasswordBox.PasswordChanged -= passwordBox_PasswordChanged;
            passwordPasswordBox.Password = passwordBox.Password;
            passwordPasswordBox.PasswordChanged += passwordBox_PasswordChanged;
        }
    }

    private void suPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        // The su password has a single box, so it only updates the view model.
        var passwordBox = (PasswordBox)sender;
        ((ISshLoginCredentialsViewModel)ViewModel).SuPassword = passwordBox.SecurePassword;
    }

    private void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }

    /// <summary>
    /// This hides Window.Close rather than overriding it, so a call made through a plain Window
    /// reference goes straight to base.Close and skips the Dispose.
    /// </summary>
    public void Close()
    {
        ViewModel.Dispose();
        base.Close();
    }
}
