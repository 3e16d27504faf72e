/*
 * Converts an image given as base64 text or raw bytes into a WPF ImageSource by loading it into a
 * BitmapImage from an in-memory stream.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;

namespace SeltaRio.Utility.Classes
{
    public static class ImageHelper
    {
        public static ImageSource ConvertBase64ToImageSource(string imageAsBase64)
        {
            // Convert.FromBase64String throws FormatException when the text is not valid base64.
            return ConvertByteArrayToImageSource(Convert.FromBase64String(imageAsBase64));
        }

        public static ImageSource ConvertByteArrayToImageSource(byte[] bytes)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(bytes);
            bitmap.EndInit();

            return new Image() { Source = bitmap }.Source;
        }
    }
}
