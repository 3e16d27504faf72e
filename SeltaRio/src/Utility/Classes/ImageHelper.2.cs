using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SeltaRio.Utility.Classes
{
	public static class ImageHelper
	{
		/// <summary>
		/// Takes a specified base64 string and converts it to an ImageSource
		/// This is used for displaying images from the database for various assettypes.
		/// </summary>
		/// <param name="imageAsBase64">The base64 image string</param>
		/// <returns>The converted ImageSource</returns>
		public static ImageSource ConvertBase64ToImageSource(string imageAsBase64)
		{
			// Invalid base64 input throws FormatException here.
			byte[] bytes = Convert.FromBase64String(imageAsBase64);
			return ConvertByteArrayToImageSource(bytes);
		}

		/// <summary>
		/// Converts a byte array of an image to an ImageSource
		/// </summary>
		/// <param name="bytes">The array of bytes the represent an image</param>
		/// <returns>The ImageSource version of the image byte array</returns>
		public static ImageSource ConvertByteArrayToImageSource(byte[] bytes)
		{
			BitmapImage bitmap = new BitmapImage();
			// StreamSource has to be set between BeginInit and EndInit. The stream is left open,
			// so the bitmap may decode the stream after this call returns.
			bitmap.BeginInit();
			bitmap.StreamSource = new MemoryStream(bytes);
			bitmap.EndInit();
			// The Image control is used only as a wrapper, and the bitmap itself is what comes
			// back.
			return (new Image() { Source = bitmap }).Source;
		}
	}
}
