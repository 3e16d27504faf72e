/*
 * Builds a WPF BitmapImage from a URI string, behind an interface so image loading can be swapped.
 */
using System.Windows.Media.Imaging;

namespace SeltaRio.SyvoVel.Shared
{
    public interface IBitmapImageFactory
    {
        BitmapImage Get(string uri);
    }
}
