// Runs the walk of a path under the account given for it (domain, user name, password), as network
// credentials the way a mapped share uses them. Windows only (advapi32).
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace GartaTro.AssetType.Dossier.Orchestrator.Utility
{
    public static class ImpersonationHelper
    {
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, IntPtr lpszPassword, int dwLogonType, int dwLogonProvider,
            out SafeAccessTokenHandle phToken);

        public static void Impersonate(string domain, string username, SecureString password, Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            IntPtr passwordPtr = password == null ? IntPtr.Zero : Marshal.SecureStringToGlobalAllocUnicode(password);
            SafeAccessTokenHandle token;
            try
            {
                if (!LogonUser(username, domain, passwordPtr, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), $"Logon failed for user {domain}\\{username}");
                }
            }
            finally
            {
                if (passwordPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(passwordPtr);
                }
            }

            using (token)
            {
                WindowsIdentity.RunImpersonated(token, action);
            }
        }
    }
}
