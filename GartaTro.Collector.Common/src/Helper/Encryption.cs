/*
 * Symmetric encryption of stored objects and secrets, short-lived use of a SecureString's text, and
 * RSA key pair generation (PEM). The secrets vaults, the uploader, the dossier key, the SSH
 * decorators and the Pure key set-up use it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Models;
using Newtonsoft.Json;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Callback that may change or replace the object loaded by <see cref="Encryption.UpdateEncryptedObject{T}"/>.
/// </summary>
public delegate Task EncryptedObjectUpdate<T>(ref T data);

public static class Encryption
{
    /// <summary>
    /// Hands the plain text of a SecureString to the action and clears the unmanaged copy after it;
    /// a null SecureString gives null text.
    /// </summary>
    public static void HandleSecureString(SecureString secureString, Action<string> action)
    {
        if (secureString == null)
        {
            action(null);
            return;
        }

        var ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
        try
        {
            action(Marshal.PtrToStringUni(ptr));
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(ptr);
        }
    }

    /// <summary>
    /// AES-256 key taken from the SHA-256 of the key text; a null key counts as empty text.
    /// </summary>
    private static byte[] DeriveKey(SecureString key)
    {
        byte[] derived = null;
        HandleSecureString(key, text => derived = SHA256.HashData(Encoding.UTF8.GetBytes(text ?? "")));
        return derived;
    }

    /// <summary>
    /// AES-CBC with a random IV; the result is the IV followed by the cipher text.
    /// </summary>
    public static byte[] Encrypt(SecureString key, byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = DeriveKey(key);
        aes.GenerateIV();
        var cipher = aes.EncryptCbc(data, aes.IV);
        var result = new byte[aes.IV.Length + cipher.Length];
        aes.IV.CopyTo(result, 0);
        cipher.CopyTo(result, aes.IV.Length);
        return result;
    }

    /// <summary>
    /// Reverses <see cref="Encrypt"/>; a wrong key throws CryptographicException.
    /// </summary>
    public static byte[] Decrypt(SecureString key, byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = DeriveKey(key);
        var iv = data.AsSpan(0, aes.BlockSize / 8).ToArray();
        return aes.DecryptCbc(data.AsSpan(iv.Length), iv);
    }

    /// <summary>
    /// Plain AES-CBC decryption with a given key and IV (PKCS7 padding).
    /// </summary>
    public static byte[] AesDecrypt(byte[] key, byte[] iv, byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        return aes.DecryptCbc(data, iv);
    }

    /// <summary>
    /// Reads and decrypts the JSON object stored in the file; a missing file gives default(T).
    /// </summary>
    public static async Task<T> LoadObject<T>(SecureString key, string file)
    {
        if (!File.Exists(file))
            return default;

        var plain = Decrypt(key, await File.ReadAllBytesAsync(file));
        return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(plain), new SecureStringConverter());
    }

    /// <summary>
    /// Loads the object (default(T) when the file is missing), lets the callback change it, then
    /// encrypts and writes it back.
    /// </summary>
    public static async Task UpdateEncryptedObject<T>(SecureString key, string file, EncryptedObjectUpdate<T> update)
    {
        var data = await LoadObject<T>(key, file);
        await update(ref data);
        var plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data, new SecureStringConverter()));
        await File.WriteAllBytesAsync(file, Encrypt(key, plain));
    }

    /// <summary>
    /// New 2048-bit RSA key pair: public key as PEM text, private key as PEM text in a SecureString.
    /// </summary>
    public static RsaKeyPair GenerateRsaKeyPair()
    {
        using var rsa = RSA.Create(2048);
        var privateKey = new SecureString();
        foreach (var c in rsa.ExportRSAPrivateKeyPem())
            privateKey.AppendChar(c);
        privateKey.MakeReadOnly();
        return new RsaKeyPair { PublicKey = rsa.ExportSubjectPublicKeyInfoPem(), PrivateKey = privateKey };
    }
}
