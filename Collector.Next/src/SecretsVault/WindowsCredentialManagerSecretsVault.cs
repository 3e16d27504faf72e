/*
 * Keeps secrets in Windows Credential Manager through P/Invoke into Advapi32. SetSecret builds a
 * Credential struct and calls CredWrite, or calls CredDelete when given a null secret. GetSecret
 * reads a credential through CredRead and turns it back into a SecureString in ReadCredential.
 * GetSecretIds lists the context with a wildcard filter and cuts each id after the last "!", and
 * DeleteContext deletes those ids one by one. Native buffers returned by Windows are wrapped in
 * CredentialSafeHandle, so CredFree runs when they are disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Next.Interfaces;
using Microsoft.Win32.SafeHandles;
using Org.BouncyCastle.Utilities.Encoders;

namespace Collector.Next.SecretsVault
{
    /// <summary>
    /// Stores each secret as a generic Windows credential whose target is
    /// "GartaTro\&lt;context&gt;!&lt;id&gt;", so secrets are scoped to the current Windows user.
    /// When a key is given, the blob holds Base64 text of the encrypted UTF-16 bytes instead of the
    /// raw characters.
    /// </summary>
    public class WindowsCredentialManagerSecretsVault : SecretsVaultBase
    {
        /// <summary>
        /// When null, secrets are stored as raw UTF-16. Otherwise reading needs the same key that
        /// wrote the secret, or ReadCredential returns null.
        /// </summary>
        private readonly SecureString _encKey;
        /// <summary>
        /// Also written as the Comment of every stored credential.
        /// </summary>
        private const string CredPrefix = "GartaTro";

        // CredUI
        [DllImport(
            "credui.dll",
            EntryPoint = "CredUICmdLinePromptForCredentialsW",
            ExactSpelling = true,
            CharSet = CharSet.Unicode)]
        private static extern CredentialUiReturnCodes CredUICmdLinePromptForCredentialsW(
            string targetName,
            IntPtr reserved1,
            int iError,
            StringBuilder userName,
            int maxUserName,
            StringBuilder password,
            int maxPassword,
            [MarshalAs(UnmanagedType.Bool)] ref bool pfSave,
            CredentialUiFlags flags);

        [Flags]
        private enum CredentialUiFlags
        {
            IncorrectPassword = 0x1,

            DoNotPersist = 0x2,

            RequestAdministrator = 0x4,

            ExcludeCertificates = 0x8,

            RequireCertificate = 0x10,

            ShowSaveCheckBox = 0x40,

            AlwaysShowUi = 0x80,

            RequireSmartcard = 0x100,

            PasswordOnlyOk = 0x200,

            ValidateUsername = 0x400,

            CompleteUsername = 0x800,

            Persist = 0x1000,

            ServerCredential = 0x4000,

            ExpectConfirmation = 0x20000,

            GenericCredentials = 0x40000,

            UsernameTargetCredentials = 0x80000,

            KeepUsername = 0x100000
        }

        [DllImport("credui.dll", EntryPoint = "CredUIParseUserNameW", ExactSpelling = true,
            CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern CredentialUiReturnCodes CredUIParseUserName(string userName,
            StringBuilder user,
            int userMaxChars,
            StringBuilder domain,
            int domainMaxChars);

        [DllImport("credui.dll", EntryPoint = "CredPackAuthenticationBuffer", CharSet = CharSet.Unicode,
            SetLastError = true)]
        private static extern bool CredPackAuthenticationBuffer(int dwFlags, string pszUserName,
            string pszPassword, IntPtr pPackedCredentials, ref int pcbPackedCredentials);

        [DllImport("credui.dll", EntryPoint = "CredUnPackAuthenticationBufferW", ExactSpelling = true,
            CharSet = CharSet.Unicode)]
        private static extern bool CredUnPackAuthenticationBufferW(int dwFlags,
            IntPtr pAuthBuffer,
            uint cbAuthBuffer,
            StringBuilder pszUserName,
            ref int pcchMaxUserName,
            StringBuilder pszDomainName,
            ref int pcchMaxDomainame,
            StringBuilder pszPassword,
            ref int pcchMaxPassword);

        [DllImport("credui.dll", EntryPoint = "CredUIPromptForWindowsCredentialsW",
            ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int
            CredUIPromptForWindowsCredentials(ref CredentialUiInfo creditUR, int authError,
                ref uint authPackage, IntPtr inAuthBuffer, int inAuthBufferSize,
                out IntPtr refOutAuthBuffer, out uint refOutAuthBufferSize, ref bool fSave,
                PromptForWindowsCredentialsFlags flags);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CredentialUiInfo
        {
            public int CbSize;
            public IntPtr HwndParent;
            public string PszMessageText;
            public string PszCaptionText;
            public IntPtr HbmBanner;
        }

        [Flags]
        private enum PromptForWindowsCredentialsFlags : uint
        {
            GenericCredentials =
                0x00001, // Credential is a generic credential
            ShowCheckbox = 0x00002,

            AuthpackageOnly = 0x00010,
            InCredOnly =
                0x00020,
            EnumerateAdmins =
                0x00100, // Enumerate the administrators group user when a user name is to be entered
            EnumerateCurrentUser =
                0x00200, // Enumerate current user, usually in addition to built in guest, guest, etc accounts
            SecurePrompt = 0x01000, // Stop user from bypassing credui.dll, ends up with Login process

            Pack32Wow =
                0x10000000 // Return a 32-bit authentication buffer (only for .Net 4 applications)
        }

        // "CredUIReturnCodes enum"
        // http://msdn.microsoft.com/en-us/library/windows/desktop/bb373612(v=vs.85).aspx
        private enum CredentialUiReturnCodes : uint
        {
            Success = 0,

            Cancelled = 1223,

            NoSuchLogonSession = 1312,

            NotFound = 1168,

            InvalidAccountName = 1315,

            InsufficientBuffer = 122,

            InvalidParameter = 87,

            InvalidFlags = 1004
        }

        /// <summary>
        /// Only Generic is used; every read, write, delete and enumerate in this class targets
        /// generic credentials.
        /// </summary>
        private enum CredentialType
        {
            Generic = 1,
            DomainPassword = 2,
            DomainCertificate = 3,
            DomainVisiblePassword = 4,
            GenericCertificate = 5,
            DomainExtended = 6,
            Maximum = 7,
            MaximumEx = Maximum + 1000
        }

        /// <summary>
        /// SetSecret always writes LocalMachine, so a credential outlives the logon session that
        /// wrote it.
        /// </summary>
        private enum CredentialPersistence : uint
        {
            Session = 1,
            LocalMachine = 2,
            Enterprise = 3
        }

        /// <summary>
        /// Mirrors the native credential layout field by field. The order and types must stay as
        /// they are, because the struct is marshalled sequentially to and from native memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct Credential
        {
            public uint Flags;
            public CredentialType Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public uint CredentialBlobSize;
            public IntPtr CredentialBlob;
            public CredentialPersistence Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;
        }

        /// <summary>
        /// Owns a buffer allocated by CredRead or CredEnumerate and frees it with CredFree on
        /// dispose. Pointers inside a Credential read from it are valid only until then.
        /// </summary>
        private sealed class CredentialSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public CredentialSafeHandle() : base(true)
            {
            }

            /// <summary>
            /// Copies the struct out of the native buffer, but its pointer fields still point into
            /// that buffer.
            /// </summary>
            public Credential GetCredential()
            {
                if (!IsInvalid)
                {
                    // Get the Credential from the mem location
                    return Marshal.PtrToStructure<Credential>(handle);
                }
                else
                {
                    // Throw an Exception/Log as `this.handle` is invalid
                    throw new InvalidOperationException("Invalid CriticalHandle!");
                }
            }

            protected override bool ReleaseHandle()
            {
                // Free the memory
                return CredFree(handle);
            }
        }

        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode,
            SetLastError = true)]
        private static extern bool CredRead(string target, CredentialType type, int reservedFlag,
            out CredentialSafeHandle credentialPtr);

        [DllImport("Advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode,
            SetLastError = true)]
        private static extern bool CredDelete(string target, CredentialType type, int reservedFlag);

        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode,
            SetLastError = true)]
        private static extern bool CredWrite([In] ref Credential userCredential, [In] uint flags);

        [DllImport("advapi32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredEnumerate(string filter, int flag, out int count,
            out CredentialSafeHandle pCredentials);

        [DllImport("Advapi32.dll", SetLastError = true)]
        private static extern bool CredFree([In] IntPtr cred);

        public WindowsCredentialManagerSecretsVault(ICollectorSessionInformation session, SecureString key) : base(session)
        {
            _encKey = key;
        }

        public override string ProviderId => "WindowsCredentialManager";

        /// <summary>
        /// CredentialBlobSize is in bytes, so halving it gives UTF-16 units: a 16-byte blob yields
        /// 8 characters.
        /// </summary>
        private SecureString ReadCredential(Credential credential)
        {
            var result = new SecureString();
            char[] password;

            if (_encKey == null)
            {
                // this is not the most efficient way to do this, but without pinning this is the most secure way as this
                // prevents the password string from being moved to a new place by GC and forgot about it without cleaning its contents
                password = new char[credential.CredentialBlobSize / 2];
                Marshal.Copy(credential.CredentialBlob, password, 0, (int) credential.CredentialBlobSize / 2);
            }
            else
            {
                // Reads the stored Base64 text as a UTF-16 string of blob-size/2 characters. The
                // text is then Base64-decoded, decrypted with _encKey and turned back into
                // characters.
                var encrypted = Marshal.PtrToStringAuto(credential.CredentialBlob, (int) credential.CredentialBlobSize / 2);
                try
                {
                    password = Encoding.Unicode.GetChars(Encryption.Decrypt(_encKey, Base64.Decode(encrypted)));
                }
                catch (FormatException)
                {
                    // if the password is invalid or encrypted with different key, the password will be unreadable
                    Trace.Warn(
                        $"Unable to decode password for {Marshal.PtrToStringAuto(credential.UserName)} in {Marshal.PtrToStringAuto(credential.TargetName)}");
                    return null;
                }
            }

            // Moves each character into the SecureString and zeroes the managed copy as it goes.
            for (uint i = 0; i < password.Length; ++i)
            {
                result.AppendChar(password[i]);
                password[i] = (char) 0; // make sure the password character is erased from memory
            }

            return result;
        }

        public override Task SetSecret(string context, string id, SecureString secret)
        {
            if (secret == null)
            {
                // The return value of CredDelete isn't checked, so deleting an id that doesn't
                // exist completes without error.
                CredDelete(MakeSecretIdentifier(context, id), CredentialType.Generic, 0);
                return Task.CompletedTask;
            }

            bool result;
            var targetNamePtr = IntPtr.Zero;
            var credentialBlobPtr = IntPtr.Zero;
            var userNamePtr = IntPtr.Zero;
            var commentPtr = IntPtr.Zero;
            try
            {
                // Each native string is assigned inside the try, so the finally block frees
                // whatever was allocated before any failure.
                commentPtr = Marshal.StringToCoTaskMemUni(CredPrefix);
                targetNamePtr = Marshal.StringToCoTaskMemUni(MakeSecretIdentifier(context, id));

                int blobLen;

                if (_encKey == null)
                {
                    // The size check counts 2 bytes per character against 5 × 512 = 2560 bytes. A
                    // 1280-character secret fits, and 1281 throws before any blob memory is
                    // allocated.
                    blobLen = secret.Length * 2;
                    if (blobLen > 512 * 5) throw new ArgumentOutOfRangeException(nameof(secret), $"The secret exceeded {512 * 5} bytes limit.");
                    // The blob length excludes the terminating null that this conversion appends.
                    credentialBlobPtr = Marshal.SecureStringToCoTaskMemUnicode(secret);
                }
                else
                {
                    var baseSecretPtr = Marshal.SecureStringToCoTaskMemUnicode(secret);
                    // Holds the plaintext as UTF-16 bytes, so "abc" becomes 6 bytes, which are
                    // then encrypted.
                    var raw = new byte[secret.Length * 2];
                    try
                    {
                        Marshal.Copy(baseSecretPtr, raw, 0, secret.Length * 2); // char to byte

                        var encrypted = Convert.ToBase64String(Encryption.Encrypt(_encKey, raw));
                        credentialBlobPtr = Marshal.StringToCoTaskMemUni(encrypted);
                        // The Base64 text is stored as UTF-16, so the blob is twice its length.
                        // For example, 32 encrypted bytes become 44 Base64 characters and an
                        // 88-byte blob.
                        blobLen = encrypted.Length * 2;
                    }
                    finally
                    {
                        // Wipes the plaintext bytes and the unmanaged copy even when encryption
                        // throws.
                        for (var i = 0; i < raw.Length; ++i)
                        {
                            raw[i] = 0;
                        }

                        Marshal.ZeroFreeCoTaskMemUnicode(baseSecretPtr);
                    }
                }

                // The id doubles as the credential's user name, which appears in the warning
                // ReadCredential logs.
                userNamePtr = Marshal.StringToCoTaskMemUni(id);

                var credential = new Credential
                {
                    AttributeCount = 0,
                    Attributes = IntPtr.Zero,
                    Comment = commentPtr,
                    TargetAlias = IntPtr.Zero,
                    Type = CredentialType.Generic,
                    Persist = CredentialPersistence.LocalMachine,
                    CredentialBlobSize = (uint) blobLen,
                    TargetName = targetNamePtr,
                    CredentialBlob = credentialBlobPtr,
                    UserName = userNamePtr
                };

                result = CredWrite(ref credential, 0);
                // Reads the error right after CredWrite, before any other interop call can replace
                // it.
                var lastError = Marshal.GetLastWin32Error();
                if (!result)
                {
                    throw new Win32Exception(lastError,
                        $"CredWrite failed with the error code {lastError.ToString(CultureInfo.InvariantCulture)}.");
                }
            }
            finally
            {
                // Zeroes and frees every buffer whether CredWrite succeeded or threw. Pointers
                // never assigned are still IntPtr.Zero and are skipped.
                FreeCoTaskMem(commentPtr);
                FreeCoTaskMem(targetNamePtr);
                FreeCoTaskMem(credentialBlobPtr);
                FreeCoTaskMem(userNamePtr);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Skips IntPtr.Zero, so the finally block in SetSecret can pass pointers that were never
        /// allocated.
        /// </summary>
        private static void FreeCoTaskMem(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) return;
            Marshal.ZeroFreeCoTaskMemUnicode(ptr);
        }

        public override Task<SecureString> GetSecret(string context, string id)
        {
            bool result;
            // A missing credential makes CredRead fail. That case is logged as a warning and
            // returns null rather than throwing.
            result = CredRead(MakeSecretIdentifier(context, id), CredentialType.Generic, 0, out var blob);
            using (blob)
            {
                if (!result)
                {
                    var lastError = Marshal.GetLastWin32Error();
                    Trace.Warn(
                        $"Failed to read credential {id} in {context}",
                        new Win32Exception(lastError,
                            $"CredRead failed with the error code {lastError.ToString(CultureInfo.InvariantCulture)}."));
                    return Task.FromResult<SecureString>(null);
                }

                // ReadCredential runs inside the using block, while the native buffer its pointers
                // refer to is still alive. It may itself return null when decoding fails.
                return Task.FromResult(ReadCredential(blob.GetCredential()));
            }
        }

        /// <summary>
        /// Reads each id through GetSecret. Ids that are missing or cannot be decoded are left out
        /// of the result.
        /// </summary>
        public override async Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids)
        {
            var secrets = new Dictionary<string, SecureString>();
            if (ids == null || !ids.Any()) return secrets;

            foreach (var id in ids)
            {
                var secret = await GetSecret(context, id);
                if (secret != null)
                {
                    secrets[id] = secret;
                }
            }

            return secrets;
        }


        private const string DefaultContextName = "Default";
        private const string DefaultIdName = "Default";
        private const string IdSeparator = "!";

        /// <summary>
        /// A blank id or context becomes "Default", so "GartaTro\Default!Default" is the target for
        /// (null, null).
        /// </summary>
        private string MakeSecretIdentifier(string context, string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                id = DefaultIdName;

            return MakeSecretContext(context) + IdSeparator + id;
        }

        /// <summary>
        /// Also gives the prefix for the enumeration filter in GetSecretIds. On Windows,
        /// Path.Combine joins with a backslash, so "db" becomes "GartaTro\db".
        /// </summary>
        private string MakeSecretContext(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;
            return Path.Combine(CredPrefix, context);
        }

        private string GetIdFromSecretIdentifier(string secretIdentifier)
        {
            // Splits at the last "!", so "GartaTro\a!b!c" yields "c". A target with no separator
            // yields null and is not listed.
            var separatorIndex = secretIdentifier.LastIndexOf(IdSeparator, StringComparison.Ordinal);
            if (separatorIndex < 0)
                return null;

            return secretIdentifier.Substring(separatorIndex + IdSeparator.Length);
        }

        public override Task<IEnumerable<string>> GetSecretIds(string context)
        {
            var result = new List<string>();

            bool success;
            // The filter "GartaTro\<context>!*" matches only that context. "Def" does not match
            // "GartaTro\Default!x", because the "!" must follow the context name directly.
            success = CredEnumerate(MakeSecretContext(context) + IdSeparator + "*", 0, out var count, out var ptr);
            using (ptr)
            {
                // When CredEnumerate finds nothing, it reports failure. An empty context therefore
                // logs a warning and returns an empty sequence.
                if (success && !ptr.IsInvalid)
                {
                    for (var i = 0; i < count; i++)
                    {
                        // The buffer is an array of pointers to credentials, so entry i is read at
                        // offset i times the pointer size. On 64-bit, entry 2 sits at byte 16.
                        Credential cred = Marshal.PtrToStructure<Credential>(Marshal.ReadIntPtr(ptr.DangerousGetHandle(),
                            i * Marshal.SizeOf<IntPtr>()));


                        string id = GetIdFromSecretIdentifier(Marshal.PtrToStringUni(cred.TargetName));
                        if (id != null)
                            result.Add(id);
                    }
                }
                else
                {
                    Trace.Warn($"Failed to enumerate credentials {context}",
                        new Win32Exception(Marshal.GetLastWin32Error()));

                    return Task.FromResult(Enumerable.Empty<string>());
                }
            }

            return Task.FromResult(result.AsEnumerable());
        }

        public override async Task DeleteContext(string context)
        {
            // Ids are listed first and then deleted one at a time through SetSecret with null. An
            // empty or unknown context deletes nothing.
            foreach (var id in await GetSecretIds(context))
            {
                await SetSecret(context, id, null);
            }
        }
    }
}
