/*
 * Holds the regex sources for key=value lines, the file system note and the disk-check block.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class GeneralInfoPattern
    {
        /// <summary>
        /// Splits at the first '='; the value may be empty.
        /// </summary>
        public const string KeyValue = @"(.+?)=(.*)";
        public const string FileSystemNote = @"File.+|\*.+";
        /// <summary>
        /// Captures only the single line that follows the twenty-dash underline.
        /// </summary>
        public const string ProactiveDiskCheck = @"(Proactive.+)\n-{20}\n(.*)";
    }
}
