/*
 * Plain data holders for a success screen: header and paragraph text, an Excel path with its
 * caption, three action buttons, and a nested warnings section with a visibility flag, count text,
 * a raw and a display form of a file path, and an open button.
 */
namespace SeltaRio.Models.ViewModels.Collectors.New
{
    public class SuccessViewModel
    {
        public string HeaderText { get; set; }


        public string ParagraphOneText { get; set; }
        public string ExcelText { get; set; }
        public string ExcelPath { get; set; }

        /// <summary>
        /// Not created here, so it stays null until the caller assigns it.
        /// </summary>
        public WarningsViewModel WarningViewModel { get; set; }

        public Utility.CustomObjects.ButtonObject QuitButton { get; set; }
        public Utility.CustomObjects.ButtonObject RunAnotherCollectionButton { get; set; }
        public Utility.CustomObjects.ButtonObject CustomActionButton { get; set; }
    }

    public class WarningsViewModel
    {
        public bool IsVisible { get; set; }
        public string WarningCountDisplay { get; set; }
        public string FilePathRaw { get; set; }
        public string FilePathDisplay { get; set; }
        public Utility.CustomObjects.ButtonObject OpenWarnings { get; set; }
    }
}
