/*
 * Connects to and disconnects from a network share with the given account (mpr.dll
 * WNetAddConnection2 / WNetCancelConnection2), so a UNC folder can be checked with the credentials
 * the user gave; FileSystemSelectViewModel uses it. Windows only.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace GartaTro.Collector.Common.Helper
{
    public static class Mpr
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            public int dwScope;
            public int dwType = RESOURCETYPE_DISK;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        private const int RESOURCETYPE_DISK = 1;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        public static void AddNetworkConnection(string remoteName, string username, SecureString password)
        {
            var plainPassword = password == null ? null : new System.Net.NetworkCredential(string.Empty, password).Password;
            var result = WNetAddConnection2(new NETRESOURCE { lpRemoteName = remoteName.TrimEnd('\\') }, plainPassword, username, 0);
            if (result != 0)
            {
                throw new Win32Exception(result);
            }
        }

        public static void RemoveNetworkConnection(string remoteName)
        {
            WNetCancelConnection2(remoteName.TrimEnd('\\'), 0, true);
        }
    }
}
