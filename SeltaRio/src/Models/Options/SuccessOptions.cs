/*
 * Content of the final success screen: header, paragraph and spreadsheet text, an action button,
 * and warning details that hold a count and the path of the warnings file.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.Options
{
    public class SuccessOptions
    {
        public string Header { get; set; }
        public string ParagraphOne { get; set; }
        public string ExcelText { get; set; }
        public ButtonObject ActionButton { get; set; }
        public SuccessWarningOptions WarningOptions { get; set; }
    }

    public class SuccessWarningOptions
    {
        public int WarningCount { get; set; }

        public string WarningsFilePath { get; set; }
    }
}
