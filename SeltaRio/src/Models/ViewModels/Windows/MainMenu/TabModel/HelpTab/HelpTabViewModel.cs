/*
 * Holds the help tab's support text and its three buttons: open the support site, create a support
 * bundle, and go back.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Windows.MainMenu.TabModel.HelpTab
{
    public class HelpTabViewModel
    {
        /// <summary>
        /// Creates all three buttons so they are never null when first bound.
        /// </summary>
        public HelpTabViewModel()
        {
            OpenSupportSiteButton = new ButtonObject();
            CreateSupportButton = new ButtonObject();
            BackButton = new ButtonObject();
        }

        public string Helptitle { get; set; }
        public string HelpParagraphOne { get; set; }
        public string HelpParagraphTwo { get; set; }
        public ButtonObject OpenSupportSiteButton { get; set; }

        public string SupportBundleTitle { get; set; }
        public string SupportBundleParagraph { get; set; }
        public ButtonObject CreateSupportButton { get; set; }

        public ButtonObject BackButton { get; set; }
    }
}
