/*
 * Converts between plain strings and SecureString: one method copies characters in, and the other
 * copies them out through unmanaged memory that is zeroed when freed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace GartaTro.AssetType.Ssh.Helpers
{
    public static class StringExtensions
    {
        public static SecureString Secure(this string input)
        {
            var result = new SecureString();
            // A null input string throws when enumerated.
            foreach (char c in input)
                result.AppendChar(c);

            return result;
        }

        public static string UnSecure(this SecureString input)
        {
            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(input);
                return Marshal.PtrToStringUni(ptr) ?? String.Empty;
            }
            finally
            {
                // Runs even when the copy fails, so the unmanaged buffer is zeroed and released in
                // every case.
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
