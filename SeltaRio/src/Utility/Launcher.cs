/*
 * Opens a URI by handing it to the Windows shell, which starts the default program for that
 * address.
 */
using System.Diagnostics;


namespace SeltaRio.Utility
{
    public static class Launcher
    {
        public static void LaunchBrowser(string uri)
        {
            Process.Start(new ProcessStartInfo(uri));
        }
    }
}
