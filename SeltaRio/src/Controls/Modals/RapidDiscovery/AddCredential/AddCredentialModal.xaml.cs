/*
 * Builds the add-credential dialog and returns what the user entered. The factory registers the
 * view model in its own service collection, builds the provider once with build-time validation,
 * and hands a resolved view model to each new window from Get. The window binds to that view model
 * and pushes the password box contents into it as secure strings. On Continue it copies all fields
 * into a CredentialResult and closes with true; on Cancel it closes with false and sets no result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using SeltaRio.Controls.Modals.RapidDiscovery.AddCredential.Impl;

namespace SeltaRio.Controls.Modals.RapidDiscovery.AddCredential;

/// <summary>
/// Provides access to the Add Credential modal dependencies.
/// </summary>
public sealed class AddCredentialModalFactory : IDisposable
{
    private readonly ServiceProvider _serviceProvider;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="AddCredentialModalFactory"/> class.
    /// </summary>
    public AddCredentialModalFactory()
    {
        var credentialModalServicesRepository = this.GetAddCredentialModalDependencies();

        // ValidateOnBuild makes the build throw at once if a registered service cannot be
        // constructed, rather than failing later in Get.
        this._serviceProvider = credentialModalServicesRepository.BuildServiceProvider(new ServiceProviderOptions
        {
            ValidateOnBuild = true
        });
    }
    
    /// <summary>
    /// Gets a new instance of the <see cref="IAddCredentialModal"/>.
    /// </summary>
    /// <returns>A new instance of the Add Credential Modal.</returns>
    public IAddCredentialModal Get()
    {
        // The transient registration is resolved from the root provider, so every Get returns a new
        // window around a new view model instance.
        return new AddCredentialModal(this._serviceProvider.GetService<IAddCredentialViewModel>());
    }
    
    /// <inheritdoc />
    public void Dispose()
    {
        // Disposing the provider also disposes any disposable services it created, so windows from
        // Get should be finished before this call.
        this._serviceProvider.Dispose();
    }
    
    /// <summary>
    /// Resolves add credential model dependencies.
    /// </summary>
    /// <returns>A collection of service descriptors for the *IAddCredentialModal* dependencies.</returns>
    private IServiceCollection GetAddCredentialModalDependencies()
    {
        var serviceCollection = new ServiceCollection();
        serviceCollection.AddTransient<IAddCredentialViewModel, AddCredentialViewModel>();
        return serviceCollection;
    }
}

/// <summary>
/// Interaction logic for AddCredentialModal.xaml
/// </summary>
public partial class AddCredentialModal : Window, IAddCredentialModal
{

    public AddCredentialModal(IAddCredentialViewModel viewModel)
    {
        InitializeComponent();
        MouseDown += Window_MouseDown;
        DataContext = viewModel;
        viewModel.CancelClicked += (sender, eventArgs) =>
        {
            // Setting DialogResult closes a window shown with ShowDialog, and CredentialResult
            // stays unset on this path.
            DialogResult = false;
        };
        viewModel.YesClicked += (sender, eventArgs) =>
        {
            // The result is a snapshot of the view model's values at the moment Continue is
            // raised.
            this.CredentialResult = new CredentialResult
            {
                Username = viewModel.Username,
                Password = viewModel.Password,
                SuPassword = viewModel.SuPassword,
                SuUsername = viewModel.SuUsername,
                CommunicationMethod = viewModel.CommunicationMethod,
                SshElevationMethod = viewModel.SshElevationMethod.Value
            };
            DialogResult = true;
        };
    }
    
    /// <summary>
    /// The as cast yields null rather than throwing if DataContext is not an IModalViewModel.
    /// </summary>
    public IModalViewModel ViewModel => this.DataContext as IModalViewModel;

    public Window Window => this;
    
    public ICredentialResult CredentialResult { get; set; }

    // Drag functionality for custom window
    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }

    /// <summary>
    /// PasswordBox contents cannot be data-bound, so each change is copied into the view model
    /// here; the cast throws if DataContext is not an IAddCredentialViewModel.
    /// </summary>
    private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
    {
        var passwordBox = (PasswordBox)sender;
        ((IAddCredentialViewModel)DataContext).Password = passwordBox.SecurePassword;
    }
    
    /// <summary>
    /// Works the same way as the main password handler, but fills SuPassword.
    /// </summary>
    private void suPassword_PasswordChanged(object sender, RoutedEventArgs e)
    {
        var passwordBox = (PasswordBox)sender;
        ((IAddCredentialViewModel)DataContext).SuPassword = passwordBox.SecurePassword;
    }
}
