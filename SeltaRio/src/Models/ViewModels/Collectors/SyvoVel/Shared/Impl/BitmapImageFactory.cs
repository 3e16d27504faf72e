/*
 * Builds a WPF BitmapImage from a URI string; a null or malformed string makes the Uri constructor
 * throw.
 */
using System;
using System.Windows.Media.Imaging;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl
{
    public class BitmapImageFactory : IBitmapImageFactory
    {
        public BitmapImage Get(string uri)
        {
            return new BitmapImage(new Uri(uri));
        }
    }
}
