/*
 * Stores each secret as a generic credential in the Windows Credential Manager, addressed by a
 * target name built from CredPrefix, the context and the id. When a key is supplied, the secret's
 * UTF-16 bytes are encrypted, base64-encoded and stored as UTF-16 text, and reads reverse these
 * steps. Without a key, the blob is the secret's raw UTF-16 characters. Reads go through CredRead
 * into a CredentialSafeHandle, which frees the native buffer with CredFree when disposed, and
 * ReadCredential then copies the characters into a SecureString. Listing uses CredEnumerate with a
 * context prefix filter, and DeleteContext removes the listed ids one at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using Microsoft.Win32.SafeHandles;
using Org.BouncyCastle.Utilities.Encoders;

namespace GartaTro.Collector.Next.SecretsVault
{
    #pragma warning disable BL0005
    #pragma warning disable CA1806
    public class WindowsCredentialManagerSecretsVault : SecretsVaultBase
    {
        /// <summary>
        /// This key is optional. When it is null, secrets are written and read without encryption,
        /// so a credential must be read with the same key setting it was written with.
        /// </summary>
        private readonly SecureString _encKey;
        
        /// <summary>
        /// Joined with the context through Path.Combine, so the context part reads prefix\context.
        /// The same value is also stored as the credential's comment.
        /// </summary>
        private const string CredPrefix = "GartaTro";
        /// <summary>
        /// Blank contexts and ids both become Default. For example, (null, null) targets
        /// prefix\Default!Default.
        /// </summary>
        private const string DefaultContextName = "Default";
        private const string DefaultIdName = "Default";
        /// <summary>
        /// Target names are "GartaTro\context!id"; ids are recovered by removing the known
        /// "GartaTro\context!" prefix.
        /// </summary>
        private const string IdSeparator = "!";

        [DllImport("credui.dll", EntryPoint = "CredUICmdLinePromptForCredentialsW", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern CredentialUiReturnCodes CredUICmdLinePromptForCredentialsW(string targetName, IntPtr reserved1, int iError, StringBuilder userName, int maxUserName, StringBuilder password, int maxPassword, [MarshalAs(UnmanagedType.Bool)] ref bool pfSave, CredentialUiFlags flags);
        
        [DllImport("credui.dll", EntryPoint = "CredUIParseUserNameW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern CredentialUiReturnCodes CredUIParseUserName(string userName, StringBuilder user, int userMaxChars, StringBuilder domain, int domainMaxChars);
        
        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredPackAuthenticationBuffer(int dwFlags, string pszUserName, string pszPassword, IntPtr pPackedCredentials, ref int pcbPackedCredentials);
        
        [DllImport("credui.dll", EntryPoint = "CredUnPackAuthenticationBufferW", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool CredUnPackAuthenticationBufferW(int dwFlags, IntPtr pAuthBuffer, uint cbAuthBuffer, StringBuilder pszUserName, ref int pcchMaxUserName, StringBuilder pszDomainName, ref int pcchMaxDomainame, StringBuilder pszPassword, ref int pcchMaxPassword);
        
        [DllImport("credui.dll", EntryPoint = "CredUIPromptForWindowsCredentialsW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int CredUIPromptForWindowsCredentials(ref CredentialUiInfo credUiInfo, int authError, ref uint authPackage, IntPtr inAuthBuffer, int inAuthBufferSize, out IntPtr refOutAuthBuffer, out uint refOutAuthBufferSize, ref bool fSave, PromptForWindowsCredentialsFlags flags);
        
        /// <summary>
        /// Fills a handle that owns the native credential buffer, and that buffer is released
        /// through the handle.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredRead(string target, CredentialType type, int reservedFlag, out CredentialSafeHandle credentialPtr);
        
        [DllImport("Advapi32.dll", EntryPoint = "CredDeleteW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredDelete(string target, CredentialType type, int reservedFlag);
        
        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredWrite([In] ref Credential userCredential, [In] uint flags);
        
        /// <summary>
        /// Returns a count and one native block holding an array of credential pointers, and the
        /// handle's CredFree releases it.
        /// </summary>
        [DllImport("advapi32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredEnumerate(string filter, int flag, out int count, out CredentialSafeHandle pCredentials);

        /// <summary>
        /// Called from CredentialSafeHandle.ReleaseHandle.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true)]
        private static extern bool CredFree([In] IntPtr cred);

        private enum CredentialUiReturnCodes : uint
        {
            Success = 0x0,
            
            Cancelled = 0x4c7,
            NoSuchLogonSession = 0x520,
            NotFound = 0x490,
            InvalidAccountName = 0x523,
            InsufficientBuffer = 0x7a,
            InvalidParameter = 0x57,
            InvalidFlags = 0x3ec
        }
        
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
        
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CredentialUiInfo
        {
            public int CbSize;
            public IntPtr HwndParent;
            public string PszMessageText;
            public string PszCaptionText;
            public IntPtr HbmBanner;
        }

        /// <summary>
        /// Managed mirror of the native credential layout, so the field order must match for
        /// sequential marshaling in both CredWrite and PtrToStructure. String fields are raw
        /// pointers, which lets the caller control how they are allocated and freed.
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
        /// This vault uses only Generic.
        /// </summary>
        private enum CredentialType
        {
            Generic = 0x1,
            DomainPassword = 0x2,
            DomainCertificate = 0x3,
            DomainVisiblePassword = 0x4,
            GenericCertificate = 0x5,
            DomainExtended = 0x6,
            Maximum = 0x7,
            MaximumEx = Maximum + 1000
        }

        /// <summary>
        /// This vault writes only LocalMachine.
        /// </summary>
        private enum CredentialPersistence : uint
        {
            Session = 0x1,
            LocalMachine = 0x2,
            Enterprise = 0x3
        }

        /// <summary>
        /// Owns a pointer returned by CredRead or CredEnumerate. A zero or -1 handle counts as
        /// invalid, so the release step is skipped after a failed call.
        /// </summary>
        private sealed class CredentialSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public CredentialSafeHandle() : base(true)
            {
            }

            /// <summary>
            /// The copied struct's pointer fields still point into the native buffer, so they are
            /// readable only until the handle is disposed.
            /// </summary>
            public Credential GetCredential()
            {
                if (!IsInvalid)
                {
                    // Get the Credential from the mem location
                    return Marshal.PtrToStructure<Credential>(handle);
                }

                throw new InvalidOperationException("Invalid CriticalHandle!");
            }

            protected override bool ReleaseHandle()
            {
                return CredFree(handle);
            }
        }

        [Flags]
        private enum PromptForWindowsCredentialsFlags : uint
        {
            GenericCredentials = 0x1,
            ShowCheckbox = 0x2,
            AuthpackageOnly = 0x10,
            InCredOnly = 0x20,
            EnumerateAdmins = 0x100,
            EnumerateCurrentUser = 0x200,
            SecurePrompt = 0x1000,
            Pack32Wow = 0x10000000
        }
        
        public WindowsCredentialManagerSecretsVault(ICollectorSessionInformation session, SecureString key) : base(session)
        {
            _encKey = key;
        }

        public override string ProviderId => "WindowsCredentialManager";

        /// <summary>
        /// Turns a credential blob back into a SecureString. The blob size is in bytes and is
        /// halved to get UTF-16 chars; for example, a 20-byte blob gives 10 chars. Returns null
        /// when decoding the encrypted form raises FormatException.
        /// </summary>
        private SecureString ReadCredential(Credential credential)
        {
            var pwd = new SecureString();

            char[] bufChars;
            
            if (_encKey == null)
            {
                // An unencrypted blob holds exactly the secret's UTF-16 chars as SetSecret wrote
                // them.
                bufChars = new char[credential.CredentialBlobSize / 2];
                Marshal.Copy(credential.CredentialBlob, bufChars, 0, (int)credential.CredentialBlobSize / 2);
            }
            else
            {
                // An encrypted blob holds base64 text. It is read as a string here, then decoded,
                // decrypted, and the resulting plaintext bytes are read as UTF-16.
                var targetPassword = Marshal.PtrToStringAuto(credential.CredentialBlob, (int)credential.CredentialBlobSize / 2);

                try
                {
                    var hex = new char[credential.CredentialBlobSize / 2];
                    Marshal.Copy(credential.CredentialBlob, hex, 0, hex.Length);

                    // The decrypted bytes are the UTF-16 bytes SetSecret copied out of the
                    // SecureString, so Encoding.Unicode turns them back into the original chars.
                    var passwordEncrypted = Encryption.Decrypt(_encKey, Base64.Decode(targetPassword));
                    bufChars = Encoding.Unicode.GetChars(passwordEncrypted);
                }
                catch (FormatException)
                {
                    Trace.Warn("Unable to decode password for " + Marshal.PtrToStringAuto(credential.UserName) + " in " + Marshal.PtrToStringAuto(credential.TargetName));
                    return null;
                }
            }

            // Each char is appended and then zeroed, so no plain copy is left in the managed
            // array.
            for (uint i = 0; i < bufChars.Length; i++)
            {
                pwd.AppendChar(bufChars[i]);
                bufChars[i] = (char) 0;
            }

            return pwd;
        }
        /// <summary>
        /// A null secret deletes the credential. Otherwise CredWrite creates the credential or
        /// replaces an existing one with the same target name.
        /// </summary>
        public override Task SetSecret(string context, string id, SecureString secret)
        {
            if (secret == null)
            {
                // The delete result is not checked, so deleting an id that does not exist returns
                // normally.
                CredDelete(MakeSecretIdentifier(context, id), CredentialType.Generic, 0);
                return Task.CompletedTask;
            }

            int passwordBytelen;
            // All buffers start at zero, so the finally block frees only those allocated before
            // any failure.
            var nCredBlobPointer = IntPtr.Zero;
            var nTargetNamePointer = IntPtr.Zero;
            var nCommentPointer = IntPtr.Zero;
            var nUserNamePointer = IntPtr.Zero;
            
            try
            {
                nCommentPointer = Marshal.StringToCoTaskMemUni(CredPrefix);
                nTargetNamePointer = Marshal.StringToCoTaskMemUni(MakeSecretIdentifier(context, id));

                if (_encKey == null)
                {
                    // Each UTF-16 char takes two bytes. For example, 1280 chars make 2560 bytes
                    // and pass, while 1281 chars make 2562 bytes and throw.
                    passwordBytelen = secret.Length * 2;
                    if (passwordBytelen > 2560)
                    {
                        throw new ArgumentOutOfRangeException(nameof(secret), "The secret exceeded 2560 bytes limit.");
                    }

                    // The blob size excludes the terminator that SecureStringToCoTaskMemUnicode
                    // appends.
                    nCredBlobPointer = Marshal.SecureStringToCoTaskMemUnicode(secret);
                }
                else
                {
                    // The plain UTF-16 bytes are copied out and encrypted, and the ciphertext's
                    // base64 text becomes the blob. Both plain copies are wiped in the finally
                    // block.
                    var secretPointer = Marshal.SecureStringToCoTaskMemUnicode(secret);
                    var secretBytes = new byte[secret.Length * 2];
                    
                    try
                    {
                        Marshal.Copy(secretPointer, secretBytes, 0, secret.Length * 2);

                        var fullCredEnc = Convert.ToBase64String(Encryption.Encrypt(_encKey, secretBytes));
                        nCredBlobPointer = Marshal.StringToCoTaskMemUni(fullCredEnc);
                        // The size counts the base64 text's UTF-16 bytes, so 44 base64 chars give
                        // 88 bytes, which matches the halving done in ReadCredential.
                        passwordBytelen = fullCredEnc.Length * 2;
                    }
                    finally
                    {
                        for (var i = 0; i < secretBytes.Length; i++)
                        {
                            secretBytes[i] = 0;
                        }
                        Marshal.ZeroFreeCoTaskMemUnicode(secretPointer);
                    }
                }
                
                
                // The id is also stored as the credential's user name, which ReadCredential prints
                // in its decode warning.
                nUserNamePointer = Marshal.StringToCoTaskMemUni(id);

                var cred = new Credential(){ AttributeCount = 0, Attributes = IntPtr.Zero, Comment = nCommentPointer, 
                    TargetAlias = IntPtr.Zero, Type = CredentialType.Generic, Persist = CredentialPersistence.LocalMachine, 
                    CredentialBlobSize = (uint)passwordBytelen, TargetName = nTargetNamePointer, CredentialBlob = nCredBlobPointer
                    , UserName = nUserNamePointer };
                
                var write = CredWrite(ref cred, 0);
                // Read straight after CredWrite, before any other call can overwrite the last
                // error code.
                var lastError = Marshal.GetLastWin32Error();
                if (!write)
                {
                    throw new Win32Exception(lastError, "CredWrite failed with the error code " + lastError.ToString(CultureInfo.InvariantCulture) + ".");
                }
            }
            finally
            {
                // Each buffer is zeroed and freed as a null-terminated Unicode string, which is
                // how every one of them was allocated.
                FreeCoTaskMem(nCommentPointer);
                FreeCoTaskMem(nTargetNamePointer);
                FreeCoTaskMem(nCredBlobPointer);
                FreeCoTaskMem(nUserNamePointer);
            }
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// Skips zero pointers, which are left when a failure happens before allocation.
        /// </summary>
        private static void FreeCoTaskMem(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return;
            
            Marshal.ZeroFreeCoTaskMemUnicode(ptr);
        }

        public override Task<SecureString> GetSecret(string context, string id)
        {
            // The target name follows MakeSecretIdentifier, so context "jobs" with id "db" reads
            // prefix\jobs!db.
            var read = CredRead(MakeSecretIdentifier(context, id), CredentialType.Generic, 0, out var credentialsHandle);

            // The handle is disposed on every path, including a failed read where it holds no
            // pointer.
            using (credentialsHandle)
            {
                if (!read)
                {
                    // A missing or unreadable credential is logged as a warning and returned as
                    // null instead of being thrown.
                    var lastError = Marshal.GetLastWin32Error();
                    Trace.Warn("Failed to read credential " + id + " in " + context, new Win32Exception(lastError, "CredRead failed with the error code " + lastError.ToString(CultureInfo.InvariantCulture) + "."));
                    return Task.FromResult((SecureString) null);
                }

                var cred = credentialsHandle.GetCredential();
                // ReadCredential runs inside the using block, so the native blob is still
                // allocated while it is copied.
                return Task.FromResult(ReadCredential(cred));
            }
        }

        /// <summary>
        /// Reads each id with its own CredRead. Ids that return null are left out, and a null or
        /// empty ids list gives an empty map.
        /// </summary>
        public override async Task<IDictionary<string, SecureString>> GetSecrets(string context, IEnumerable<string> ids)
        {
            var secrets = new Dictionary<string, SecureString>();
            
            if (ids == null || !ids.Any())
                return secrets;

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

        /// <summary>
        /// A blank id becomes Default, and the separator joins it to the context part. For example,
        /// (null, "db") gives prefix\Default!db.
        /// </summary>
        private string MakeSecretIdentifier(string context, string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                id = DefaultIdName;
            
            return MakeSecretContext(context) + IdSeparator + id;
        }

        private string MakeSecretContext(string context)
        {
            if (string.IsNullOrWhiteSpace(context))
                context = DefaultContextName;
            
            return Path.Combine(CredPrefix, context);
        }

        /// <summary>
        /// Takes the text after the last separator, so prefix\jobs!db gives db. Returns null when
        /// no separator is present.
        /// </summary>
        private string GetIdFromSecretIdentifier(string secretIdentifier)
        {
            var idPos = secretIdentifier.LastIndexOf(IdSeparator, StringComparison.Ordinal);

            if (idPos < 0)
                return null;

            return secretIdentifier.Substring(idPos + IdSeparator.Length);
        }

        public override Task<IEnumerable<string>> GetSecretIds(string context)
        {
            var ids = new List<string>();
            
            // Filter "GartaTro\context!*" matches only this context; for an empty context
            // CredEnumerate fails and a warning is logged while an empty list is returned.
            var idPrefix = MakeSecretContext(context) + IdSeparator;
            var enumerated = CredEnumerate(idPrefix + "*", 0, out var count, out var credentialsHandle);

            using (credentialsHandle)
            {
                // The returned memory is an array of count credential pointers, read one
                // pointer-sized slot at a time.
                if (enumerated && !credentialsHandle.IsInvalid)
                {
                    for (var nCounter = 0; nCounter < count; nCounter++)
                    {
                        // The slot offset is the index times the pointer size, so index 2 reads
                        // offset 16 on a 64-bit process.
                        var credPtr = Marshal.ReadIntPtr(credentialsHandle.DangerousGetHandle(), nCounter * Marshal.SizeOf(typeof(IntPtr)));
                        var cred = (Credential)Marshal.PtrToStructure(credPtr, typeof(Credential));
                        var targetName = Marshal.PtrToStringUni(cred.TargetName);
                        // Normally the filter guarantees the prefix, so the id is the rest of the
                        // target name. The separator parser handles names shorter than the prefix.
                        var id = targetName != null && targetName.Length >= idPrefix.Length
                            ? targetName.Substring(idPrefix.Length)
                            : GetIdFromSecretIdentifier(targetName);

                        if (id != null)
                        {
                            ids.Add(id);
                        }
                    }
                }
                else
                {
                    var lastError = Marshal.GetLastWin32Error();
                    Trace.Warn("Failed to enumerate credentials " + context, new Win32Exception(lastError));
                }
            }

            return Task.FromResult((IEnumerable<string>) ids);
        }

        /// <summary>
        /// Lists the ids first and then deletes each one through SetSecret with a null secret. If
        /// listing fails, the resulting empty list means nothing is deleted.
        /// </summary>
        public override async Task DeleteContext(string context)
        {
            foreach (var id in await GetSecretIds(context))
            {
                await SetSecret(context, id, null);
            }
        }
        #pragma warning restore BL0005
        #pragma warning restore CA1806
    }
}
