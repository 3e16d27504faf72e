/*
 * Carries the reply from a credential prompt: whether it was cancelled, the user name, and
 * passwords as SecureString, including sudo and su credentials.
 */
using System.Security;

namespace SeltaRio.Models.DataModels
{
    public class CredentialsResponseModel
    {
        public bool Cancel { get; set; }
        public string UserName { get; set; }
        public SecureString Password { get; set; }
        public SecureString SudoPassword { get; set; }
        public string suUsername { get; set; }
        public SecureString suPassword { get; set; }
    }
}
