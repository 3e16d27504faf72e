/*
 * The Windows credential prompt (credui.dll) that asks for the account to read a folder with;
 * FileSystemSelectViewModel uses it. It returns the domain, user name
 * and password the user gave, or null when the prompt was dismissed. Windows only.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace GartaTro.Collector.Common.Helper
{
    public static class WinCredentialsUi
    {
        public enum CredentialSaveOption
        {
            Hidden,
            ShowSaveCheckBoxUnchecked,
            ShowSaveCheckBoxChecked
        }

        public interface ICredentialResult
        {
            string Domain { get; }
            string Username { get; }
            SecureString Password { get; }
        }

        private sealed class CredentialResult : ICredentialResult
        {
            public string Domain { get; set; }
            public string Username { get; set; }
            public SecureString Password { get; set; }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        private const int CREDUIWIN_GENERIC = 0x1;
        private const int CREDUIWIN_CHECKBOX = 0x2;
        private const int ERROR_CANCELLED = 1223;

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern int CredUIPromptForWindowsCredentials(ref CREDUI_INFO uiInfo, int authError, ref uint authPackage,
            IntPtr inAuthBuffer, uint inAuthBufferSize, out IntPtr outAuthBuffer, out uint outAuthBufferSize, ref bool save, int flags);

        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredPackAuthenticationBuffer(int flags, string userName, string password, IntPtr packedCredentials, ref int packedCredentialsSize);

        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredUnPackAuthenticationBuffer(int flags, IntPtr authBuffer, uint authBufferSize, StringBuilder userName, ref int maxUserName,
            StringBuilder domainName, ref int maxDomainName, StringBuilder password, ref int maxPassword);

        [DllImport("ole32.dll")]
        private static extern void CoTaskMemFree(IntPtr ptr);

        /// <summary>
        /// Shows the prompt over the given window, prefilled with the user name and password when
        /// given. Null when the user cancels.
        /// </summary>
        public static ICredentialResult PromptForGenericCredentials(IntPtr owner, string message, string caption, string userName = null, SecureString password = null,
            CredentialSaveOption saveOption = CredentialSaveOption.Hidden)
        {
            var info = new CREDUI_INFO { hwndParent = owner, pszMessageText = message, pszCaptionText = caption };
            info.cbSize = Marshal.SizeOf(info);

            IntPtr inBuffer = IntPtr.Zero;
            int inBufferSize = 0;
            if (!string.IsNullOrEmpty(userName))
            {
                var plainPassword = password == null ? string.Empty : new System.Net.NetworkCredential(string.Empty, password).Password;
                CredPackAuthenticationBuffer(0, userName, plainPassword, IntPtr.Zero, ref inBufferSize);
                inBuffer = Marshal.AllocCoTaskMem(inBufferSize);
                if (!CredPackAuthenticationBuffer(0, userName, plainPassword, inBuffer, ref inBufferSize))
                {
                    Marshal.FreeCoTaskMem(inBuffer);
                    inBuffer = IntPtr.Zero;
                    inBufferSize = 0;
                }
            }

            uint authPackage = 0;
            bool save = saveOption == CredentialSaveOption.ShowSaveCheckBoxChecked;
            var flags = CREDUIWIN_GENERIC | (saveOption == CredentialSaveOption.Hidden ? 0 : CREDUIWIN_CHECKBOX);
            try
            {
                var result = CredUIPromptForWindowsCredentials(ref info, 0, ref authPackage, inBuffer, (uint)inBufferSize, out var outBuffer, out var outBufferSize, ref save, flags);
                if (result == ERROR_CANCELLED)
                {
                    return null;
                }
                if (result != 0)
                {
                    throw new System.ComponentModel.Win32Exception(result);
                }

                try
                {
                    var user = new StringBuilder(513);
                    var domain = new StringBuilder(338);
                    var pass = new StringBuilder(257);
                    int userLength = user.Capacity, domainLength = domain.Capacity, passLength = pass.Capacity;
                    if (!CredUnPackAuthenticationBuffer(0, outBuffer, outBufferSize, user, ref userLength, domain, ref domainLength, pass, ref passLength))
                    {
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                    }

                    // A "DOMAIN\user" entry is split into its domain and user name.
                    var userText = user.ToString();
                    var domainText = domain.ToString();
                    var slash = userText.IndexOf('\\');
                    if (slash >= 0 && domainText.Length == 0)
                    {
                        domainText = userText.Substring(0, slash);
                        userText = userText.Substring(slash + 1);
                    }

                    var securePassword = new SecureString();
                    for (int i = 0; i < pass.Length; i++)
                    {
                        securePassword.AppendChar(pass[i]);
                    }
                    securePassword.MakeReadOnly();
                    pass.Clear();

                    return new CredentialResult { Domain = domainText, Username = userText, Password = securePassword };
                }
                finally
                {
                    CoTaskMemFree(outBuffer);
                }
            }
            finally
            {
                if (inBuffer != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(inBuffer);
                }
            }
        }
    }
}
