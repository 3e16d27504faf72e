/*
 * Runs a whole byte array through an asymmetric block cipher in one ProcessBlock call. A cipher
 * wrapper flagged for the opposite direction is refused with ArgumentException. Ciphers that are
 * not an AsymmetricBlockCipherWrapper pass through unchecked, and input longer than the cipher's
 * block size is not split.
 */
using System;
using GartaTro.SyvoVel.BusinessObjects;
using Org.BouncyCastle.Crypto;

namespace GartaTro.SyvoVel.Infrastructure.ExtensionMethods
{
    public static class  AsymmetricBlockCypherExtensions
    {
        public static byte[] Encrypt(this IAsymmetricBlockCipher cypher, byte[] input)
        {
            if (cypher is AsymmetricBlockCipherWrapper wrapper && !wrapper.ForEncryption)
            {
                throw new ArgumentException("Cipher is not for encryption", nameof(cypher));
            }

            return cypher.ProcessBlock(input, 0, input.Length);
        }

        public static byte[] Decrypt(this IAsymmetricBlockCipher cypher, byte[] input)
        {
            if (cypher is AsymmetricBlockCipherWrapper wrapper && wrapper.ForEncryption)
            {
                throw new ArgumentException("Cipher is not for decryption", nameof(cypher));
            }

            return cypher.ProcessBlock(input, 0, input.Length);
        }
    }
}
