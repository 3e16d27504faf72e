using System;


namespace SeltaRio.Controllers.Windows.Collectors
{
    /// <summary>
    /// Helper class that used to validate whether the file is a supported version of the PowerMax and VMAX arrays.  This is for all files to be collected, for
    /// asset types of PowerMax / VMAX
    /// </summary>
    public static class VMAXFileValidationHelper
    {
        private static Version MinSupportedVersion = new Version(7, 6, 0, 0);
        private static Version MaxSupportedVersion = new Version(8, 4, 0, 0);

        /// <summary>
        /// Determine if the passed file is a supported version.  This is accomplished by parsing the file, extracting the major and minor version from
        /// offset within the file, and comparing to the major and minor version - to determine if it is a valid version.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool IsMajorVersionSupported(string filename)
        {
            // Reads the header bytes holding the version fields; the newer layout keeps the major
            // version at byte 291 and the minor at 290.
            ushort majorVer, minorVer;
            bool ret = false;
            byte[] header = new byte[292];
            try
            {
                using (System.IO.FileStream dumpFile = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    dumpFile.Read(header, 0, header.Length);
                    majorVer = header[291];
                    // If byte 291 falls outside major 7 to 8, bytes 288 and 289 are read as major
                    // and minor instead.
                    if (majorVer < MinSupportedVersion.Major || majorVer > MaxSupportedVersion.Major)
                    {
                        // Try with the old VMAX-supported offsets...
                        majorVer = header[288];
                        minorVer = header[289];
                    }
                    else
                    {
                        minorVer = header[290];
                    }
                    Version v = new Version(majorVer, minorVer, 0, 0);
                    // The supported range runs from 7.6 to 8.4 inclusive, so 7.5 and 8.5 fail
                    // while 8.0 passes.
                    if ((v >= MinSupportedVersion) && (v <= MaxSupportedVersion))
                        ret = true;
                    
                    dumpFile.Close();
                }
            }
            catch (System.Exception)
            {
                ret = false;
            }

            return ret;
        }
    }
}
