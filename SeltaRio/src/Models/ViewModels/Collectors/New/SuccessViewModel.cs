/*
 * Describes the screen shown after a successful collection: heading and paragraph text, the Excel
 * output text and path, buttons to quit, run another collection or run a custom action, and a
 * nested warnings panel.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.New
{
    public class SuccessViewModel
    {
        public string HeaderText { get; set; }
        public string ParagraphOneText { get; set; }
        public string ExcelText { get; set; }
        public string ExcelPath { get; set; }
        public WarningsViewModel WarningViewModel { get; set; }
        public ButtonObject QuitButton { get; set; }
        public ButtonObject RunAnotherCollectionButton { get; set; }
        public ButtonObject CustomActionButton { get; set; }
    }

    public class WarningsViewModel
    {
        /// <summary>
        /// IsVisible lets the screen hide the whole warnings panel. The file path is kept in both
        /// raw and display forms, next to the count text and its own open button.
        /// </summary>
        public bool IsVisible { get; set; }
        public string WarningCountDisplay { get; set; }
        public string FilePathRaw { get; set; }
        public string FilePathDisplay { get; set; }
        public ButtonObject OpenWarnings { get; set; }
    }
}
