/*
 * Returns credentials for a target from a username and a cached-password flag.
 */
using SeltaRio.Models.DataModels;
using SeltaRio.Utility.Enums;
using System.Security;

namespace SeltaRio.Helper
{
    public interface ICredentialsProvider
    {
        CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName);
    }
}
