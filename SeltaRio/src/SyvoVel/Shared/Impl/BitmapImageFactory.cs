/*
 * Turns a URI string into a WPF BitmapImage; a malformed string makes the Uri constructor throw.
 */
using System;
using System.Windows.Media.Imaging;

namespace SeltaRio.SyvoVel.Shared.Impl
{

public class BitmapImageFactory : IBitmapImageFactory
{
    public BitmapImage Get(string uri)
    {
        return new BitmapImage(new Uri(uri));
    }
}
}
