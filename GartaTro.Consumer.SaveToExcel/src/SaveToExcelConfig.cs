/*
 * Settings for the Excel output, where Path starts as the working directory and the other values
 * start as null.
 */
using System.IO;

namespace GartaTro.Consumer.SaveToExcel
{
    public class SaveToExcelConfig
    {
        public string Path { get; set; }
        public string Filename { get; set; }
        public string AssetType { get; set; }

        public SaveToExcelConfig()
        {
            Path = Directory.GetCurrentDirectory();
        }
    }
}
