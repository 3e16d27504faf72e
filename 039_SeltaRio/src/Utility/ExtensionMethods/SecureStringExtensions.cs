/*
 * SecureString.UnSecure(): the plain text of a SecureString, as the credential dialogs call it
 * (`using GartaTro.SyvoVel.Infrastructure.ExtensionMethods`). 012 (the server-inventory library)
 * calls the same extension in that namespace; once 012 is built and referenced here, this file
 * moves there (one copy only).
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace GartaTro.SyvoVel.Infrastructure.ExtensionMethods
{
    public static class SecureStringExtensions
    {
        public static string UnSecure(this SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            IntPtr unmanaged = IntPtr.Zero;
            try
            {
                unmanaged = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(unmanaged);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanaged);
            }
        }
    }
}
