/*
 * Loads a BitmapImage from a URI string through Get.
 */
using System.Windows.Media.Imaging;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    public interface IBitmapImageFactory
    {
        BitmapImage Get(string uri);
    } 
}
