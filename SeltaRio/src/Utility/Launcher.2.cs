/*
 * Passes the URI to Process.Start as the file name, which opens it in an external program.
 */
using System.Diagnostics;

namespace SeltaRio.Utility
{
    public static class Launcher
    {
        public static void LaunchBrowser(string uri)
        {
            ProcessStartInfo info = new ProcessStartInfo(uri);
            Process.Start(info);
        }
    }
}
