/*
 * Where the zip goes, its file name, and an optional mail message to open once the zip is written;
 * SeltaRio's support bundle sets them.
 */
using GartaTro.Collector.Common.Helper;

namespace GartaTro.Consumer.SaveToZip.Config
{
    public class SaveToZipCommitOptions
    {
        /// <summary>
        /// Folder the zip file is written to; created when missing.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// File name of the zip inside Path; an existing file is replaced.
        /// </summary>
        public string ZipFileName { get; set; }

        /// <summary>
        /// When set, the mail program is opened with this message after the zip is written.
        /// </summary>
        public MailToMessage EmailOptions { get; set; }
    }
}
