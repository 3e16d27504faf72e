/*
 * Wraps a .NET ICryptoTransform and forwards every member to it. It adds a ForEncryption flag, set
 * once in the constructor, to record the direction, because ICryptoTransform itself does not
 * expose one.
 */
#nullable enable

using System.Security.Cryptography;


namespace GartaTro.SyvoVel.BusinessObjects
{
	public sealed class CryptoTransformWrapper : ICryptoTransform
	{
		private readonly ICryptoTransform _cryptoTransform;

		/// <summary>
		/// The constructor does not check for null, so a null transform fails on the first
		/// forwarded call.
		/// </summary>
		public CryptoTransformWrapper(ICryptoTransform cryptoTransform, bool forEncryption)
		{
			_cryptoTransform = cryptoTransform;
			ForEncryption = forEncryption;
		}

		public bool ForEncryption { get; }

		public int InputBlockSize => _cryptoTransform.InputBlockSize;

		public int OutputBlockSize => _cryptoTransform.OutputBlockSize;

		public bool CanTransformMultipleBlocks => _cryptoTransform.CanTransformMultipleBlocks;

		public bool CanReuseTransform => _cryptoTransform.CanReuseTransform;

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) =>
			_cryptoTransform.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) =>
			_cryptoTransform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);

		/// <summary>
		/// Disposing the wrapper disposes the wrapped transform, so the wrapper owns it.
		/// </summary>
		public void Dispose() => _cryptoTransform.Dispose();
	}
}
