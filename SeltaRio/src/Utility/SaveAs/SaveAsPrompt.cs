/*
 * Shows a save dialog that opens in the given folder, or in the executable's folder, and suggests
 * a file name not yet taken there; it returns the chosen file, or null when the user cancels.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;

namespace SeltaRio.Utility.SaveAs
{
    [ExcludeFromCodeCoverage]
    public static class SaveAsPrompt
    {
        public static FileInfo OpenPrompt(string filter, string defaultPath = null, string defaultFileName = null, string defaultExtension = null)
        {
            var dialog = new SaveFileDialog
            {
                Filter = filter
            };

            if (defaultPath == null)
            {
                defaultPath = Path.GetDirectoryName(Application.ExecutablePath);
            }
            
            dialog.InitialDirectory = defaultPath;

            var defaultFile = String.Empty;

            // A name is suggested only when both name and extension are given: counting from 1, it
            // tries report.csv, then report (1).csv, then report (2).csv, until no such file
            // exists.
            if (defaultFileName != null && defaultExtension != null)
            {
                var path = Path.Combine(defaultPath, defaultFileName + defaultExtension);
                var count = 1;
                while (File.Exists(path))
                {
                    path = Path.Combine(defaultPath, $"{defaultFileName} ({count++}){defaultExtension}");
                }

                defaultFile = Path.GetFileName(path);
            }
            
            dialog.FileName = defaultFile;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return new FileInfo(dialog.FileName);
            }

            return null;
        }
    }
}
