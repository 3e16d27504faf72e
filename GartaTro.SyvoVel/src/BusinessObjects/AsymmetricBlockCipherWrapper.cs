/*
 * Wraps a BouncyCastle IAsymmetricBlockCipher and forwards every cipher call to it unchanged. The
 * only addition is a ForEncryption flag, fixed at construction, that tells callers which direction
 * the wrapper was built for.
 */
#nullable enable

using Org.BouncyCastle.Crypto;

namespace GartaTro.SyvoVel.BusinessObjects
{
  public sealed class AsymmetricBlockCipherWrapper : IAsymmetricBlockCipher
  {
		private readonly IAsymmetricBlockCipher _cipher;

		public AsymmetricBlockCipherWrapper(IAsymmetricBlockCipher cipher, bool forEncryption)
		{
			_cipher = cipher;
			ForEncryption = forEncryption;
		}

		public bool ForEncryption { get; }

		public string AlgorithmName => _cipher.AlgorithmName;

		/// <summary>
		/// Passes its flag to the wrapped cipher only; ForEncryption keeps the value given to the
		/// constructor.
		/// </summary>
		public void Init(bool forEncryption, ICipherParameters parameters) => _cipher.Init(forEncryption, parameters);

		public int GetInputBlockSize() => _cipher.GetInputBlockSize();

		public int GetOutputBlockSize() => _cipher.GetOutputBlockSize();

		public byte[] ProcessBlock(byte[] inBuf, int inOff, int inLen) => _cipher.ProcessBlock(inBuf, inOff, inLen);
	}
}
