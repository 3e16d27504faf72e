/*
 * Builds a credential modal for a named target, with an optional cached password, and holds cached
 * credentials.
 */
using System.Security;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.LoginCredentials
{
    public interface ILoginCredentialsModalFactory
    {
        ILoginCredentialsModal Get( string targetDisplayName, string username, SecureString cachedPassword = null );
        string CachedUsername { get; set; }
        SecureString CachedPassword { get; set; }
    } 
}
