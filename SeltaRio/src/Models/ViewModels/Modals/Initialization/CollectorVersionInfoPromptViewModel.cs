using System.Windows.Controls;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Initialization
{
    /// <summary>
    /// The collector-version prompts (expired, expiring soon, new version): a picture, a paragraph
    /// and two buttons; PrimaryButtonSelected records which one the user chose.
    /// </summary>
    public class CollectorVersionInfoPromptViewModel
    {
        public string Title { get; set; }
        public string Paragraph { get; set; }
        public ControlTemplate SvgTemplate { get; set; }
        public double SvgHeight { get; set; }
        public ButtonObject PrimaryButton { get; set; } = new ButtonObject();
        public ButtonObject SecondaryButton { get; set; } = new ButtonObject();
        public bool? PrimaryButtonSelected { get; set; }
    }
}
