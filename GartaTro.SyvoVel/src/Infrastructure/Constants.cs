/*
 * Shared settings: a default loopback server address, the root/cimv2 WMI namespace, and SIOKIT
 * file version numbers 2 and 21.
 */
namespace GartaTro.SyvoVel.Infrastructure
{
    public class Constants
    {
        public static string DefaultLocalhostServerAddress = "127.0.0.1";

        public class Wmi
        {
            public const string RootScope = "root/cimv2";
        }

        public class SiokitFile
        {
            public static int MajorVersion = 2;
            public static int MinorVersion = 21;
        }
    }
}
