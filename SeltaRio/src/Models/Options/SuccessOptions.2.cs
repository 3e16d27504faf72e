/*
 * Settings for a success message: a header, body and spreadsheet text, an action button and
 * warning details.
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
}
